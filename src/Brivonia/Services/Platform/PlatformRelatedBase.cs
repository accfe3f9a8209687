/*
 * A base for platform services that opens embedded resources from Assembly. Assembly must be set
 * before GetResourceStream is called. Subclasses build the manifest resource name from the
 * assembly name and file name, and they supply timers and screen size.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Brivonia.Services.Platform
{
    public abstract class PlatformRelatedBase:IPlatformRelated
    {
        public Assembly Assembly { get; set; }
        public Stream GetResourceStream(string fileName)
        {
            var assemblyName = Assembly.GetName().Name;
            var fullName=GetResourceFullName(assemblyName, fileName);
            return Assembly.GetManifestResourceStream(fullName);
        }

        protected abstract string GetResourceFullName(string assemblyName,string fileName);
        public abstract IDisposable CreateNewTimer(TimeSpan delay,Action callback,bool repeatable=false);

        public abstract Size ScreenSize { get; }
    }
}
