// Stand-in for Xamarin.Forms.Xaml: markup extension syntax ({Ext a, B=c}), the services given to extensions, and string conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    internal sealed partial class XamlLoader
    {
        // What a markup extension may ask of the loader: target, root, line, types by prefix, names, resources.
        internal sealed class Services : IServiceProvider, IProvideValueTarget, IRootObjectProvider, IXmlLineInfoProvider, IXamlTypeResolver, IReferenceProvider
        {
            public XamlLoader Loader;
            public Scope Scope;
            public XElement Element;

            public object TargetObject { get; set; }
            public object TargetProperty { get; set; }
            public object RootObject => Loader._root;
            public IXmlLineInfo XmlLineInfo { get; set; }

            public object GetService(Type serviceType)
            {
                return serviceType.IsInstanceOfType(this) ? this : null;
            }

            /// <summary>
            /// serviceProvider is ignored in this stub, so errors always carry this element's
            /// XmlLineInfo; Xamarin.Forms takes the line info from the provider that is passed in.
            /// </summary>
            public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null)
            {
                return Loader.TypeOf(Loader.Qualified(qualifiedTypeName, Element, XmlLineInfo), XmlLineInfo);
            }

            public bool TryResolve(string qualifiedTypeName, out Type type)
            {
                try
                {
                    type = Resolve(qualifiedTypeName);
                    return true;
                }
                catch (XamlParseException)
                {
                    type = null;
                    return false;
                }
            }

            // Names of this scope, then of the scopes around it (a template's, the page's); a name not built yet is waited for.
            public object FindByName(string name)
            {
                for (var s = Scope; s != null; s = s.Outer)
                {
                    if (s.Names.FindByName(name) is object o)
                    {
                        return o;
                    }
                }
                if (!Scope.Final)
                {
                    throw new PendingReference();
                }
                return null;
            }

            // The XAML parents being built (their Resources, innermost first), then Application.Current.Resources.
            public object Resource(string key)
            {
                for (var i = Scope.Parents.Count - 1; i >= 0; i--)
                {
                    var rd = Scope.Parents[i] as ResourceDictionary ?? (Scope.Parents[i] as Element)?.ResourcesIfCreated;
                    if (rd != null && rd.TryGetValue(key, out var v))
                    {
                        return v;
                    }
                }
                if (Application.Current?.ResourcesIfCreated is ResourceDictionary app && app.TryGetValue(key, out var av))
                {
                    return av;
                }
                throw Loader.Error(XmlLineInfo, $"StaticResource not found for key {key}");
            }

            public XamlParseException Error(string message)
            {
                return Loader.Error(XmlLineInfo, message);
            }
        }

        // Splits at top-level separators (outside quotes and braces).
        static List<string> SplitTop(string s, char sep, int max = int.MaxValue)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                }
                else if (c == sep && depth == 0 && parts.Count < max - 1)
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        static string Unquote(string v)
        {
            if (v.Length >= 2 && (v[0] == '\'' || v[0] == '"') && v[v.Length - 1] == v[0])
            {
                v = v.Substring(1, v.Length - 2);
            }
            return v.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\,", ",").Replace("\\{", "{").Replace("\\}", "}");
        }

        // "{prefix:Name positional, Prop=value, Prop={Nested ...}}": creates the extension, sets its properties, returns its value.
        internal object Markup(string text, XElement scope, IXmlLineInfo li, Scope s, object target, object property)
        {
            if (!text.EndsWith("}"))
            {
                throw Error(li, $"Markup extension not closed: {text}");
            }
            var inner = text.Substring(1, text.Length - 2).Trim();
            var end = inner.IndexOfAny(new[] { ' ', '\t', '\r', '\n', ',' });
            var name = end < 0 ? inner : inner.Substring(0, end);
            var type = TypeOf(Qualified(name, scope, li), li, true);
            if (!typeof(IMarkupExtension).IsAssignableFrom(type))
            {
                throw Error(li, $"{type.FullName} is not a markup extension");
            }
            var ext = Guard(li, () => Activator.CreateInstance(type));
            foreach (var part in SplitTop(end < 0 ? "" : inner.Substring(end), ','))
            {
                if (part.Trim().Length == 0)
                {
                    continue;
                }
                var kv = SplitTop(part, '=', 2);
                var prop = kv.Count == 2 ? kv[0].Trim() : ContentProperty(type) ?? throw Error(li, $"{type.Name} takes no positional argument: {part.Trim()}");
                var raw = kv[kv.Count - 1].Trim();
                var pi = ClrProperty(type, prop) ?? throw Error(li, $"No property {prop} on {type.Name}");
                object v = raw.StartsWith("{}") ? raw.Substring(2) : raw.StartsWith("{") ? Markup(raw, scope, li, s, ext, pi) : Unquote(raw);
                var value = Convert(v, pi.PropertyType, scope, li, s);
                Guard(li, () =>
                {
                    pi.SetValue(ext, value);
                    return 0;
                });
            }
            return Provide((IMarkupExtension)ext, scope, s, target, property, li);
        }

        object Provide(IMarkupExtension ext, XElement scope, Scope s, object target, object property, IXmlLineInfo li = null)
        {
            var services = new Services { Loader = this, Scope = s, Element = scope, TargetObject = target, TargetProperty = property, XmlLineInfo = li ?? scope };
            return Guard(li ?? scope, () => ext.ProvideValue(services));
        }

        internal object Convert(object v, Type t, XElement scope, IXmlLineInfo li, Scope s)
        {
            if (t == null || v == null || t.IsInstanceOfType(v))
            {
                return v;
            }
            if (v is string str)
            {
                try
                {
                    return FromString(str, t, scope, li, s);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    throw Error(li, $"Cannot convert \"{str}\" into {t.FullName}", e);
                }
            }
            if (TypeConversion.TryConvert(v, t, out var r))
            {
                return r;
            }
            throw Error(li, $"Cannot assign a {v.GetType().FullName} to a {t.FullName}");
        }

        static double[] Numbers(string s)
        {
            return s.Split(',').Select(p => double.Parse(p, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        static GridLength Length(string s)
        {
            s = s.Trim();
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
            {
                return GridLength.Auto;
            }
            if (s.EndsWith("*"))
            {
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }

        // A XAML attribute string as a value of type t (the converters of Xamarin.Forms' types, enums, numbers, named members).
        object FromString(string text, Type t, XElement scope, IXmlLineInfo li, Scope s)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u == typeof(string) || u == typeof(object))
            {
                return text;
            }
            var v = text.Trim();
            var inv = CultureInfo.InvariantCulture;
            if (u == typeof(Type))
            {
                return TypeOf(Qualified(v, scope, li), li);
            }
            if (u == typeof(BindableProperty))
            {
                return PropertyNamed(v, scope, li, s);
            }
            if (u.IsEnum)
            {
                return Enum.Parse(u, v.Substring(v.StartsWith(u.Name + ".") ? u.Name.Length + 1 : 0), true);
            }
            if (u == typeof(bool))
            {
                return bool.Parse(v);
            }
            if (u == typeof(double) && Enum.TryParse<NamedSize>(v, true, out var size) && !double.TryParse(v, NumberStyles.Float, inv, out _))
            {
                return Device.GetNamedSize(size, s.Parents.LastOrDefault() as Element);
            }
            if (u.IsPrimitive || u == typeof(decimal))
            {
                return System.Convert.ChangeType(v, u, inv);
            }
            if (u == typeof(Color) && v.StartsWith("#"))
            {
                return Color.FromHex(v);
            }
            if (u == typeof(Thickness))
            {
                var d = Numbers(v);
                return d.Length == 1 ? new Thickness(d[0]) : d.Length == 2 ? new Thickness(d[0], d[1]) : new Thickness(d[0], d[1], d[2], d[3]);
            }
            if (u == typeof(CornerRadius))
            {
                var d = Numbers(v);
                return d.Length == 1 ? new CornerRadius(d[0]) : new CornerRadius(d[0], d[1], d[2], d[3]);
            }
            if (u == typeof(GridLength))
            {
                return Length(v);
            }
            if (u == typeof(RowDefinitionCollection))
            {
                var rows = new RowDefinitionCollection();
                foreach (var p in v.Split(','))
                {
                    rows.Add(new RowDefinition { Height = Length(p) });
                }
                return rows;
            }
            if (u == typeof(ColumnDefinitionCollection))
            {
                var cols = new ColumnDefinitionCollection();
                foreach (var p in v.Split(','))
                {
                    cols.Add(new ColumnDefinition { Width = Length(p) });
                }
                return cols;
            }
            if (u.IsAssignableFrom(typeof(List<string>)))
            {
                return v.Split(',').Select(p => p.Trim()).ToList();
            }
            if (u == typeof(Uri))
            {
                return new Uri(v, UriKind.RelativeOrAbsolute);
            }
            if (u == typeof(TimeSpan))
            {
                return TimeSpan.Parse(v, inv);
            }
            if (u == typeof(DateTime))
            {
                return DateTime.Parse(v, inv);
            }
            if (u == typeof(FileImageSource))
            {
                return new FileImageSource { File = v };
            }
            if (u == typeof(ImageSource))
            {
                return Uri.TryCreate(v, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? ImageSource.FromUri(uri) : ImageSource.FromFile(v);
            }
            if (u == typeof(WebViewSource))
            {
                return new UrlWebViewSource { Url = v };
            }
            // LayoutOptions.CenterAndExpand, Color.White, Keyboard.Numeric, Easing.Linear, GridLength.Star ...
            var named = (object)u.GetField(v, Statics | BindingFlags.IgnoreCase)?.GetValue(null) ?? u.GetProperty(v, Statics | BindingFlags.IgnoreCase)?.GetValue(null);
            if (u.IsInstanceOfType(named))
            {
                return named;
            }
            if (TypeConversion.TryConvert(v, t, out var r))
            {
                return r;
            }
            throw Error(li, $"Cannot convert \"{text}\" into {t.FullName}");
        }

        // Setter/Condition Property="Name" (or "Owner.Name"): the bindable property on the nearest enclosing TargetType.
        BindableProperty PropertyNamed(string v, XElement scope, IXmlLineInfo li, Scope s)
        {
            var dot = v.LastIndexOf('.');
            var owner = dot > 0 ? TypeOf(Qualified(v.Substring(0, dot), scope, li), li)
                : Enumerable.Reverse(s.Parents).Select(p => p.GetType().GetProperty("TargetType")?.GetValue(p) as Type).FirstOrDefault(t => t != null);
            if (owner == null)
            {
                throw Error(li, $"No TargetType to resolve property {v}");
            }
            return BindableField(owner, v.Substring(dot + 1)) ?? throw Error(li, $"No bindable property {v} found on {owner.FullName}");
        }
    }
}
