// Stand-in for Xamarin.Forms.Xaml: the built-in markup extensions ({Binding}, {StaticResource}, {DynamicResource}, {x:Static},
// {x:Reference}, {x:Type}, {x:Null}, {OnPlatform}).
using System;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    [ContentProperty(nameof(Path))]
    public sealed partial class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
            {
                UpdateSourceEventName = UpdateSourceEventName,
                TargetNullValue = TargetNullValue,
                FallbackValue = FallbackValue
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed partial class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null)
            {
                throw new XamlParseException("you must specify a key in {StaticResource}");
            }
            if (serviceProvider is XamlLoader.Services services)
            {
                return services.Resource(Key);
            }
            // Without the loader's services, only the application's resources are searched,
            // whereas Xamarin.Forms looks through the resources of the parent elements before
            // those of the application.
            if (Application.Current?.ResourcesIfCreated is ResourceDictionary rd && rd.TryGetValue(Key, out var value))
            {
                return value;
            }
            throw new XamlParseException($"StaticResource not found for key {Key}");
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed partial class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }

        public DynamicResource ProvideValue(IServiceProvider serviceProvider)
        {
            return new DynamicResource(Key ?? throw new XamlParseException("DynamicResource markup require a key"));
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    [ContentProperty(nameof(Name))]
    public sealed partial class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var found = (serviceProvider?.GetService(typeof(IReferenceProvider)) as IReferenceProvider)?.FindByName(Name);
            if (found == null)
            {
                throw new XamlParseException($"Can not find the object referenced by `{Name}`");
            }
            return found;
        }
    }

    [ContentProperty(nameof(Member))]
    public sealed partial class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var dot = Member?.LastIndexOf('.') ?? -1;
            var resolver = serviceProvider?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
            if (dot < 0 || resolver == null)
            {
                throw new XamlParseException($"Syntax for x:Static is [Member=][prefix:]typeName.staticMemberName: {Member}");
            }
            var type = resolver.Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(null);
            }
            var property = type.GetProperty(name, flags) ?? throw new XamlParseException($"No static member found for {Member}");
            return property.GetValue(null);
        }
    }

    [ContentProperty(nameof(TypeName))]
    public sealed partial class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }

        public Type ProvideValue(IServiceProvider serviceProvider)
        {
            var resolver = serviceProvider?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
            return resolver?.Resolve(TypeName, serviceProvider) ?? throw new XamlParseException($"Can not resolve type {TypeName}");
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    public sealed partial class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return null;
        }
    }

    // The value for Device.RuntimePlatform ("Android" here), else Default; the loader converts it to the target property's type.
    [ContentProperty(nameof(Default))]
    public sealed partial class OnPlatformExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object UWP { get; set; }
        public object macOS { get; set; }
        public object GTK { get; set; }
        public object Tizen { get; set; }
        public object WPF { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Only Android, iOS and UWP are matched, so the macOS, GTK, Tizen and WPF values are
            // never returned, whereas Xamarin.Forms also picks those on their own platforms.
            var value = Device.RuntimePlatform == Device.Android ? Android : Device.RuntimePlatform == Device.iOS ? iOS : Device.RuntimePlatform == Device.UWP ? UWP : null;
            return value ?? Default;
        }
    }
}
