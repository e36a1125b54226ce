#pragma warning disable 1591


using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace TorriRen.Core.Linker
{
    /// <summary>
    /// Preserve with AllMembers keeps these Include methods from being stripped, and that is what
    /// keeps the constructors they call.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LinkerPleaseInclude
    {
        public void Include(MvxSettings c)
        {
            c = new MvxSettings();
        }

        public void Include(MvxStringToTypeParser c)
        {
            c = new MvxStringToTypeParser();
        }

        public void Include(MvxPluginManager c)
        {
            // Only the constructor reference matters here, so null arguments are passed.
            c = new MvxPluginManager(null);
        }

        public void Include(MvxViewModelLoader c)
        {
            c = new MvxViewModelLoader(null);
        }

        /// <summary>
        /// Takes the dependencies as parameters so the three-argument constructor can be referenced
        /// without building them.
        /// </summary>
        public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
        {
            var __ = new MvxNavigationService(loader, viewDispatcher, ioCProvider);
        }
        
        public void Include(MvxViewModelByNameLookup c)
        {
            c = new MvxViewModelByNameLookup();
        }
        
        public void Include(MvxViewModelViewTypeFinder c)
        {
            c = new MvxViewModelViewTypeFinder(null, null);
        }
        
        public void Include(MvxViewModelViewLookupBuilder c)
        {
            c = new MvxViewModelViewLookupBuilder();
        }
        
        public void Include(MvxCommandCollectionBuilder c)
        {
            c = new MvxCommandCollectionBuilder();
        }
        
        public void Include(MvxStringDictionaryNavigationSerializer c)
        {
            c = new MvxStringDictionaryNavigationSerializer();
        }
            
        public void Include(MvxChildViewModelCache c)
        {
            c = new MvxChildViewModelCache();
        }
    }
}
