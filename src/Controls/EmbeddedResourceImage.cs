using System;
using System.Linq;
using GenshinCompanion.Resources;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>An image embedded in an assembly, found by the end of its resource name.</summary>
    public class EmbeddedResourceImage : Image
    {
        public static readonly BindableProperty EmbeddedResourcePathProperty =
            BindableProperty.Create(nameof(EmbeddedResourcePath), typeof(string), typeof(EmbeddedResourceImage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((EmbeddedResourceImage)bindable).UpdateSource());

        /// <summary>A type of the assembly holding the image; the resources assembly by default.</summary>
        public static readonly BindableProperty ResourceAssemblyTypeProperty =
            BindableProperty.Create(nameof(ResourceAssemblyType), typeof(Type), typeof(EmbeddedResourceImage), typeof(ResourceAccess),
                propertyChanged: (bindable, oldValue, newValue) => ((EmbeddedResourceImage)bindable).UpdateSource());

        private bool _resolveImageType;

        /// <summary>The image's file name, e.g. "teleporter.png"; a map entry type's id when <see cref="ResolveImageType"/> is set.</summary>
        public string EmbeddedResourcePath
        {
            get => (string)GetValue(EmbeddedResourcePathProperty);
            set => SetValue(EmbeddedResourcePathProperty, value);
        }

        public Type ResourceAssemblyType
        {
            get => (Type)GetValue(ResourceAssemblyTypeProperty);
            set => SetValue(ResourceAssemblyTypeProperty, value);
        }

        /// <summary>The path is a map entry type, whose image is "{type}.png".</summary>
        public bool ResolveImageType
        {
            get => _resolveImageType;
            set
            {
                _resolveImageType = value;
                UpdateSource();
            }
        }

        private void UpdateSource()
        {
            var path = EmbeddedResourcePath;
            var assembly = (ResourceAssemblyType ?? typeof(ResourceAccess)).Assembly;
            var file = ResolveImageType ? path + ".png" : path;
            var name = string.IsNullOrEmpty(path) ? null : assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + file, StringComparison.OrdinalIgnoreCase));
            Source = name == null ? null : ImageSource.FromStream(() => assembly.GetManifestResourceStream(name));
        }
    }
}
