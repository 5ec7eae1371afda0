// Stand-in for Xamarin.Forms (Image, ImageSource and its kinds), written from the program's callers.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class ImageSource : Element
    {
        public virtual bool IsEmpty
        {
            get { return false; }
        }

        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public static ImageSource FromStream(Func<Stream> stream)
        {
            // The cancellation token is ignored, and the function runs on the thread that invokes
            // Stream. Xamarin.Forms instead runs it through Task.Run with that token.
            return new StreamImageSource { Stream = token => Task.FromResult(stream()) };
        }

        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            Assembly assembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new StreamImageSource { Stream = token => Task.FromResult(assembly.GetManifestResourceStream(resource)), ResourceName = resource };
        }

        public static ImageSource FromResource(string resource, Type resolvingType)
        {
            return FromResource(resource, resolvingType.Assembly);
        }

        public static implicit operator ImageSource(string source)
        {
            // Every string becomes a file source here, even an absolute http or https address.
            // Xamarin.Forms turns an absolute URI whose scheme is not file into a UriImageSource
            // instead.
            return FromFile(source);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }

        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(File); }
        }

        public static implicit operator FileImageSource(string file)
        {
            return new FileImageSource { File = file };
        }

        public static implicit operator string(FileImageSource file)
        {
            return file?.File;
        }

        public override string ToString()
        {
            return "File: " + File;
        }
    }

    public class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        internal string ResourceName { get; set; }

        public override bool IsEmpty
        {
            get { return Stream == null; }
        }

        public override string ToString()
        {
            return ResourceName != null ? "Resource: " + ResourceName : "Stream";
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null,
            propertyChanged: (b, o, n) => ((Image)b).OnSourceChanged((ImageSource)o, (ImageSource)n));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        private void OnSourceChanged(ImageSource oldSource, ImageSource newSource)
        {
            if (oldSource != null)
            {
                RemoveContextChild(oldSource);
            }
            if (newSource != null)
            {
                AddContextChild(newSource);
            }
        }
    }
}
