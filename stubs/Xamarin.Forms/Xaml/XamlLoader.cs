// Stand-in for Xamarin.Forms.Xaml: LoadFromXaml and the XAML loader, which builds the element tree of an embedded .xaml by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static partial class Extensions
    {
        // Loads the embedded .xaml whose x:Class is callingType into view (the generated InitializeComponent calls this).
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var (file, doc) = XamlLoader.Find(callingType);
            new XamlLoader(file, view, callingType.Assembly).Load(doc.Root);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var file = view.GetType().Name + ".xaml";
            new XamlLoader(file, view, view.GetType().Assembly).Load(XamlLoader.Parse(file, () => XDocument.Parse(xaml, LoadOptions.SetLineInfo)).Root);
            return view;
        }
    }

    internal sealed partial class XamlLoader
    {
        internal const string XF = "http://xamarin.com/schemas/2014/forms", X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> _index = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();
        static readonly ConcurrentDictionary<string, XDocument> _docs = new ConcurrentDictionary<string, XDocument>();
        static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        // What is being built: the objects from the root down (for resources), the names, and x:Reference assignments waiting for a later name.
        internal sealed class Scope
        {
            public List<object> Parents = new List<object>();
            public INameScope Names = new NameScope();
            public Scope Outer;
            public List<Action> Deferred = new List<Action>();
            public bool Final;
        }

        // Thrown while an x:Reference names an element that is not built yet; the assignment is retried at the end.
        internal sealed class PendingReference : Exception
        {
        }

        readonly string _file;
        readonly object _root;
        readonly Assembly _assembly;

        internal XamlLoader(string file, object root, Assembly assembly)
        {
            _file = file;
            _root = root;
            _assembly = assembly;
        }

        // The embedded .xaml resource whose root has x:Class == type's full name.
        internal static (string, XDocument) Find(Type type)
        {
            var asm = type.Assembly;
            // Resources are matched only by the x:Class attribute of each embedded .xaml, whereas
            // Xamarin.Forms first looks up the XamlResourceId attributes that its build adds to
            // the assembly.
            var index = _index.GetOrAdd(asm, a =>
            {
                var d = new Dictionary<string, string>();
                foreach (var res in a.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                {
                    using (var r = XmlReader.Create(a.GetManifestResourceStream(res)))
                    {
                        if (r.MoveToContent() == XmlNodeType.Element && r.GetAttribute("Class", X) is string cls)
                        {
                            d[cls] = res;
                        }
                    }
                }
                return d;
            });
            if (!index.TryGetValue(type.FullName, out var name))
            {
                throw new XamlParseException($"No embedded XAML resource of {asm.GetName().Name} has x:Class=\"{type.FullName}\"");
            }
            return (name, _docs.GetOrAdd(asm.FullName + "|" + name, _ =>
            {
                using (var s = asm.GetManifestResourceStream(name))
                {
                    return Parse(name, () => XDocument.Load(s, LoadOptions.SetLineInfo));
                }
            }));
        }

        internal static XDocument Parse(string file, Func<XDocument> parse)
        {
            try
            {
                return parse();
            }
            catch (XmlException e)
            {
                throw new XamlParseException($"{file}:{e.LineNumber}:{e.LinePosition}: {e.Message}");
            }
        }

        internal void Load(XElement root)
        {
            var s = new Scope();
            if (_root is BindableObject b)
            {
                NameScope.SetNameScope(b, s.Names);
                s.Names = NameScope.GetNameScope(b);
            }
            Build(root, s, _root);
            RunDeferred(s);
        }

        static void RunDeferred(Scope s)
        {
            s.Final = true;
            foreach (var a in s.Deferred.ToList())
            {
                a();
            }
        }

        internal XamlParseException Error(IXmlLineInfo li, string message, Exception inner = null)
        {
            var at = li != null && li.HasLineInfo() ? $"{_file}:{li.LineNumber}:{li.LinePosition}" : _file;
            var e = new XamlParseException($"{at}: {message}", null, inner);
            e.Data["XamlFile"] = _file;
            return e;
        }

        // Runs f, turning foreign exceptions into a XamlParseException at li (a nested file's XamlParseException passes unchanged).
        T Guard<T>(IXmlLineInfo li, Func<T> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (!(e is PendingReference) && !(e is XamlParseException && e.Data.Contains("XamlFile")))
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (inner is PendingReference || inner is XamlParseException && inner.Data.Contains("XamlFile"))
                {
                    throw inner;
                }
                throw Error(li, inner.Message, inner);
            }
        }

        static bool IsPropertyElement(XElement e)
        {
            return e.Name.LocalName.Contains('.');
        }

        object Build(XElement e, Scope s, object instance = null)
        {
            var ta = e.Attribute(XName.Get("TypeArguments", X));
            var args = ta?.Value.Split(',').Select(n => TypeOf(Qualified(n, e, ta), ta)).ToArray();
            // <OnPlatform x:TypeArguments="x:Double">: the generic type Name`N closed over the listed types.
            var type = instance?.GetType() ?? (ta == null ? TypeOf(e.Name, e) : Guard(ta, () => TypeOf(e.Name, e, false, args.Length).MakeGenericType(args)));
            var content = e.Elements().Where(c => !IsPropertyElement(c)).ToList();
            var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (instance == null && type.GetConstructor(new[] { typeof(Func<object>) }) is ConstructorInfo tc)
            {
                if (content.Count != 1)
                {
                    throw Error(e, $"{type.Name} must have exactly one child element");
                }
                var body = content[0];
                var parents = s.Parents.ToList();
                return tc.Invoke(new object[] { (Func<object>)(() => BuildTemplate(body, s, parents)) });
            }
            if (instance == null && text.Length > 0 && content.Count == 0 && (type.IsValueType || type == typeof(string) || ContentProperty(type) == null))
            {
                return Convert(text, type, e, e, s);
            }
            var used = new HashSet<string>();
            var o = instance ?? Create(type, e, s, used);
            s.Parents.Add(o);
            try
            {
                if (e.Attribute(XName.Get("Name", X)) is XAttribute name)
                {
                    Guard(name, () =>
                    {
                        s.Names.RegisterName(name.Value, o);
                        return 0;
                    });
                }
                foreach (var a in e.Attributes().OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1))
                {
                    var ns = a.Name.NamespaceName;
                    if (!a.IsNamespaceDeclaration && !used.Contains(a.Name.LocalName) && (ns == "" || ns == XF || ClrNamespace(ns) != null))
                    {
                        SetAttribute(o, a, s);
                    }
                }
                var items = new List<(object, XElement)>();
                foreach (var c in e.Elements().OrderBy(c => c.Name.LocalName.EndsWith(".Resources") ? 0 : 1))
                {
                    if (IsPropertyElement(c))
                    {
                        var m = Member(o, c.Name.LocalName, c.Name.NamespaceName, c, c);
                        var kids = c.Elements().ToList();
                        if (typeof(ResourceDictionary).IsAssignableFrom(m.Type) && !(kids.Count == 1 && typeof(ResourceDictionary).IsAssignableFrom(TypeOf(kids[0].Name, kids[0]))))
                        {
                            // <X.Resources> holding entries directly: they go into the element's dictionary, each visible to the next.
                            var rd = Get(o, m) as ResourceDictionary;
                            if (rd == null)
                            {
                                Assign(o, m, rd = new ResourceDictionary(), c, s);
                            }
                            AddEach(rd, kids, s);
                            continue;
                        }
                        var values = kids.Select(v => (Build(v, s), v)).ToList();
                        var t = string.Concat(c.Nodes().OfType<XText>().Select(x => x.Value)).Trim();
                        if (values.Count == 0 && t.Length > 0)
                        {
                            values.Add((t, c));
                        }
                        SetMany(o, m, values, c, s);
                    }
                    else if (o is ResourceDictionary rd)
                    {
                        AddEach(rd, new List<XElement> { c }, s);
                    }
                    else
                    {
                        items.Add((Build(c, s), c));
                    }
                }
                if (items.Count == 0 && text.Length > 0)
                {
                    items.Add((text, e));
                }
                if (items.Count > 0)
                {
                    AddContent(o, items, e, s);
                }
            }
            finally
            {
                s.Parents.RemoveAt(s.Parents.Count - 1);
            }
            if (instance == null && o is IMarkupExtension me)
            {
                return Provide(me, e, s, s.Parents.LastOrDefault(), null);
            }
            return o;
        }

        void AddEach(ResourceDictionary rd, List<XElement> entries, Scope s)
        {
            s.Parents.Add(rd);
            try
            {
                foreach (var c in entries)
                {
                    Add(rd, Build(c, s), c);
                }
            }
            finally
            {
                s.Parents.RemoveAt(s.Parents.Count - 1);
            }
        }

        object BuildTemplate(XElement body, Scope outer, List<object> parents)
        {
            var s = new Scope { Parents = parents.ToList(), Outer = outer };
            var o = Build(body, s);
            if (o is BindableObject b)
            {
                NameScope.SetNameScope(b, s.Names);
            }
            RunDeferred(s);
            return o;
        }

        // A constructor whose parameters are all [Parameter("Attr")] with those attributes present (Style TargetType...), else the default one.
        object Create(Type type, XElement e, Scope s, HashSet<string> used)
        {
            // x:FactoryMethod is ignored here, and an x:Arguments child fails as an unknown type;
            // Xamarin.Forms can build an object from either of them.
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var ps = ctor.GetParameters();
                var names = ps.Select(p => p.GetCustomAttribute<ParameterAttribute>()?.Name).ToArray();
                if (ps.Length == 0 || names.Any(n => n == null || e.Attribute(n) == null))
                {
                    continue;
                }
                var args = ps.Select((p, i) => Value(e.Attribute(names[i]), p.ParameterType, null, null, s)).ToArray();
                used.UnionWith(names);
                return Guard(e, () => ctor.Invoke(args));
            }
            if (type.IsAbstract || (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null))
            {
                throw Error(e, $"Can not create {type.FullName}: no default constructor");
            }
            return Guard(e, () => Activator.CreateInstance(type, true));
        }

        void SetAttribute(object o, XAttribute a, Scope s)
        {
            try
            {
                var m = Member(o, a.Name.LocalName, a.Name.NamespaceName, a.Parent, a);
                if (m.Event != null)
                {
                    Wire(o, m.Event, a.Value.Trim(), a);
                    return;
                }
                Assign(o, m, Value(a, null, o, m.Target, s), a, s);
            }
            catch (PendingReference) when (!s.Final)
            {
                var parents = s.Parents.ToList();
                s.Deferred.Add(() =>
                {
                    var saved = s.Parents;
                    s.Parents = parents;
                    SetAttribute(o, a, s);
                    s.Parents = saved;
                });
            }
        }

        // An attribute's value: "{}..." literal, "{Ext ...}" markup extension, else the text (converted when type is given).
        object Value(XAttribute a, Type type, object target, object property, Scope s)
        {
            var v = a.Value;
            if (v.StartsWith("{}"))
            {
                v = v.Substring(2);
            }
            else if (v.TrimStart().StartsWith("{"))
            {
                var r = Markup(v.Trim(), a.Parent, a, s, target, property);
                return type == null ? r : Convert(r, type, a.Parent, a, s);
            }
            return type == null ? v : Convert(v, type, a.Parent, a, s);
        }

        void Wire(object o, EventInfo ev, string handler, IXmlLineInfo li)
        {
            for (var t = _root.GetType(); t != null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == handler && Delegate.CreateDelegate(ev.EventHandlerType, mi.IsStatic ? null : _root, mi, false) is Delegate d)
                    {
                        ev.AddEventHandler(o, d);
                        return;
                    }
                }
            }
            throw Error(li, $"No method {handler} with correct signature found on type {_root.GetType().FullName} for event {ev.Name}");
        }

        internal sealed class MemberRef
        {
            public BindableProperty Property;
            public PropertyInfo Clr;
            public EventInfo Event;
            public Type Type;
            public string Name;

            public object Target => (object)Property ?? Clr;
            public bool Writable => Property != null ? !Property.IsReadOnly : Clr.CanWrite;
        }

        static BindableProperty BindableField(Type t, string name)
        {
            return t.GetField(name + "Property", Statics)?.GetValue(null) as BindableProperty;
        }

        static PropertyInfo ClrProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is PropertyInfo p && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
            }
            return null;
        }

        // "Prop" on o, or "Owner.Prop": a member of o when o is an Owner, else the attached Owner.PropProperty.
        MemberRef Member(object o, string name, string ns, XElement scope, IXmlLineInfo li)
        {
            var t = o.GetType();
            var dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = TypeOf(XName.Get(name.Substring(0, dot), ns == "" ? scope.GetDefaultNamespace().NamespaceName : ns), li);
                name = name.Substring(dot + 1);
                if (!owner.IsAssignableFrom(t))
                {
                    var ap = BindableField(owner, name) ?? throw Error(li, $"No attached property {name} found on {owner.FullName}");
                    return new MemberRef { Property = ap, Type = ap.ReturnType, Name = name };
                }
            }
            var m = new MemberRef { Name = name, Event = t.GetEvent(name), Property = BindableField(t, name), Clr = ClrProperty(t, name) };
            if (m.Event == null && m.Property == null && m.Clr == null)
            {
                throw Error(li, $"No property, bindable property, or event found for '{name}' on {t.FullName}");
            }
            m.Type = m.Clr?.PropertyType ?? m.Property?.ReturnType;
            return m;
        }

        // The type a value for m must have: a Setter's or Condition's Value takes the type of its Property.
        static Type TypeFor(object o, MemberRef m, Scope s)
        {
            if (m.Name == "Value" && o.GetType().GetProperty("Property")?.GetValue(o) is BindableProperty bp)
            {
                return bp.ReturnType;
            }
            // <On Platform="Android" Value="..."/> inside an OnPlatform<T>: a T.
            if (o is On && m.Name == "Value" && s.Parents.Count > 1 && s.Parents[s.Parents.Count - 2].GetType() is Type op && op.IsGenericType && op.Name == "OnPlatform`1")
            {
                return op.GetGenericArguments()[0];
            }
            return m.Type;
        }

        void Assign(object o, MemberRef m, object v, IXmlLineInfo li, Scope s)
        {
            if (m.Property != null && o is BindableObject bo && v is BindingBase binding)
            {
                Guard(li, () =>
                {
                    bo.SetBinding(m.Property, binding);
                    return 0;
                });
                return;
            }
            if (m.Property != null && o is Element el && v is DynamicResource dr)
            {
                el.SetDynamicResource(m.Property, dr.Key);
                return;
            }
            var value = Convert(v, TypeFor(o, m, s), li as XElement ?? (li as XAttribute)?.Parent, li, s);
            if (!m.Writable || (m.Property != null && !(o is BindableObject) && m.Clr == null))
            {
                throw Error(li, $"Property {m.Name} of {o.GetType().FullName} is read-only");
            }
            Guard(li, () =>
            {
                if (m.Property != null && o is BindableObject b)
                {
                    b.SetValue(m.Property, value);
                }
                else
                {
                    m.Clr.SetValue(o, value);
                }
                return 0;
            });
        }

        object Get(object o, MemberRef m)
        {
            return m.Property != null && o is BindableObject b ? b.GetValue(m.Property) : m.Clr?.GetValue(o);
        }

        // A property element or the content: one value that fits is set, else the values are added to the collection the property holds.
        void SetMany(object o, MemberRef m, List<(object Value, XElement Source)> values, XElement li, Scope s)
        {
            var type = TypeFor(o, m, s);
            if (values.Count == 1 && m.Writable && (values[0].Value == null || values[0].Value is string || type.IsInstanceOfType(values[0].Value)))
            {
                Assign(o, m, values[0].Value, values[0].Source, s);
                return;
            }
            var current = Get(o, m);
            if (current == null && m.Writable && !type.IsAbstract && !type.IsInterface)
            {
                current = Guard(li, () => Activator.CreateInstance(type));
                Assign(o, m, current, li, s);
            }
            if (current == null)
            {
                throw Error(li, $"Can not add to {m.Name} of {o.GetType().FullName}: it is null");
            }
            foreach (var (v, src) in values)
            {
                Add(current, v, src);
            }
        }

        void AddContent(object o, List<(object, XElement)> items, XElement e, Scope s)
        {
            var cp = ContentProperty(o.GetType());
            if (cp != null)
            {
                SetMany(o, Member(o, cp, "", e, e), items, e, s);
                return;
            }
            if (!(o is ResourceDictionary) && !(o is IList) && o.GetType().GetMethod("Add") == null)
            {
                throw Error(e, $"Can not set the content of {o.GetType().Name} as it doesn't have a ContentPropertyAttribute");
            }
            foreach (var (v, src) in items)
            {
                Add(o, v, src);
            }
        }

        void Add(object collection, object v, XElement src)
        {
            if (collection is ResourceDictionary rd)
            {
                var key = src.Attribute(XName.Get("Key", X))?.Value;
                Guard(src, () =>
                {
                    if (key != null)
                    {
                        rd.Add(key, v);
                    }
                    else if (v is Style st)
                    {
                        rd.Add(st);
                    }
                    else if (v is ResourceDictionary merged)
                    {
                        rd.Add(merged);
                    }
                    else
                    {
                        throw Error(src, "Resources in ResourceDictionary require a x:Key attribute");
                    }
                    return 0;
                });
                return;
            }
            var ic = collection.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)
                && (v == null || i.GetGenericArguments()[0].IsInstanceOfType(v)));
            var add = ic?.GetMethod("Add") ?? collection.GetType().GetMethods().FirstOrDefault(mi => mi.Name == "Add" && mi.GetParameters().Length == 1
                && (v == null || mi.GetParameters()[0].ParameterType.IsInstanceOfType(v)));
            if (add == null && collection is IList list)
            {
                Guard(src, () => list.Add(v));
                return;
            }
            if (add == null)
            {
                throw Error(src, $"Can not add {v?.GetType().Name ?? "null"} to {collection.GetType().Name}");
            }
            Guard(src, () => add.Invoke(collection, new[] { v }));
        }

        static string ContentProperty(Type t)
        {
            return t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
        }

        // clr-namespace:NS;assembly=ASM (or using:NS) -> (NS, ASM or null)
        static (string Namespace, string Assembly)? ClrNamespace(string xmlns)
        {
            if (!xmlns.StartsWith("clr-namespace:") && !xmlns.StartsWith("using:"))
            {
                return null;
            }
            var parts = xmlns.Substring(xmlns.IndexOf(':') + 1).Split(';');
            var asm = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="));
            return (parts[0].Trim(), asm?.Substring(9).Trim());
        }

        static readonly string[] _primitives = { "String", "Object", "Boolean", "Char", "Byte", "Int16", "Int32", "Int64", "Single", "Double", "Decimal", "TimeSpan", "DateTime", "Uri" };

        // The type of an element or markup name: the Forms xmlns and x: look in Xamarin.Forms(.Xaml), clr-namespace in its assembly,
        // the loading assembly, then every loaded or referenced one (the stand-ins' assembly names differ from the real ones).
        internal Type TypeOf(XName name, IXmlLineInfo li, bool markup = false, int arity = 0)
        {
            var ns = name.NamespaceName;
            var key = _assembly.FullName + "|" + ns + "|" + name.LocalName + "|" + markup + arity;
            var found = _types.GetOrAdd(key, _ =>
            {
                var names = arity > 0 ? new[] { name.LocalName + "`" + arity } : markup ? new[] { name.LocalName + "Extension", name.LocalName }
                    : new[] { name.LocalName, name.LocalName + "Extension" };
                if (ns == XF || ns == X)
                {
                    if (ns == X && _primitives.Contains(name.LocalName))
                    {
                        return Type.GetType("System." + name.LocalName);
                    }
                    var core = typeof(BindableObject).Assembly;
                    return names.SelectMany(n => new[] { "Xamarin.Forms." + n, "Xamarin.Forms.Xaml." + n }).Select(n => core.GetType(n)).FirstOrDefault(t => t != null);
                }
                if (!(ClrNamespace(ns) is var (clr, asmName)))
                {
                    return null;
                }
                var candidates = new List<Assembly>();
                if (asmName != null)
                {
                    try
                    {
                        candidates.Add(Assembly.Load(new AssemblyName(asmName)));
                    }
                    catch (IOException)
                    {
                    }
                }
                candidates.Add(_assembly);
                foreach (var pass in new[] { false, true })
                {
                    if (pass)
                    {
                        foreach (var r in _assembly.GetReferencedAssemblies())
                        {
                            try
                            {
                                candidates.Add(Assembly.Load(r));
                            }
                            catch (IOException)
                            {
                            }
                        }
                    }
                    // This app's own copies first (the phone may hold earlier starts of the app in other load contexts), then the shared ones.
                    var own = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(_assembly);
                    candidates.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(a) == own));
                    candidates.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(a) == System.Runtime.Loader.AssemblyLoadContext.Default));
                    var t = names.SelectMany(n => candidates.Select(a => a.GetType(clr + "." + n))).FirstOrDefault(x => x != null);
                    if (t != null)
                    {
                        return t;
                    }
                }
                return null;
            });
            if (found == null)
            {
                _types.TryRemove(key, out _);
                throw Error(li, $"Type {name.LocalName} not found in xmlns {ns}");
            }
            return found;
        }

        // "prefix:Name" -> XName in the element's namespaces.
        internal XName Qualified(string qualified, XElement scope, IXmlLineInfo li)
        {
            var i = qualified.IndexOf(':');
            var ns = i < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qualified.Substring(0, i).Trim());
            if (ns == null)
            {
                throw Error(li, $"Undeclared xmlns prefix in '{qualified}'");
            }
            return ns + qualified.Substring(i + 1).Trim();
        }
    }
}
