// Stand-in for the few WPF members of PresentationFramework that run outside WPF views: those the
// program's start touches (System.Windows.Application, ShutdownMode, ResourceDictionary) and the
// validation rule of the port pass-through model. Mono has no WPF; this unsigned assembly is
// loaded from beside RtuAdmin.exe so that classes naming these types can load. It shows no window
// and runs no XAML: a merged dictionary keeps only its Source address.
using System;

namespace System.Windows
{
    public enum ShutdownMode
    {
        OnLastWindowClose = 0,
        OnMainWindowClose = 1,
        OnExplicitShutdown = 2
    }

    /// <summary>
    /// The application object of the domain: the last one created is Current.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// As in WPF, the "pack" scheme of resource addresses is known once the application type is
        /// in use.
        /// </summary>
        static Application()
        {
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ShutdownMode ShutdownMode { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        /// <summary>
        /// No dispatcher loop runs here, so there is nothing to stop.
        /// </summary>
        public void Shutdown()
        {
        }
    }
}
