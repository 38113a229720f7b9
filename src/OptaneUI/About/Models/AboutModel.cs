using System;
using System.Collections.Generic;
using System.Reflection;
using Intel.Optane.Pinning;
using OptaneUI.About.Copyright;
using OptaneUI.Pinning.ViewModels;
using Utils;
using Utils.Interfaces;

namespace OptaneUI.About.Models
{
    public class AboutModel
    {
        private const int OFFICIAL_REVISION_NUMBER = 1000;

        private readonly IAssemblyHelper _assemblyHelper;

        public string Name => _assemblyHelper.AssemblyProduct;

        public string Copyright => _assemblyHelper.AssemblyCopyright;

        public string Company => _assemblyHelper.AssemblyCompany;

        public string Version => _assemblyHelper.AssemblyVersion;

        public bool IsDebug
        {
            get
            {
        #if DEBUG
                return true;
        #else
                return false;    
        #endif
            }
        }

        public bool IsUnofficial
        {
            get
            {
                if (IsDebug)
                {
                    return true;
                }

                if (!System.Version.TryParse(Version, out var version))
                {
                    return true;
                }

                return version.Revision / OFFICIAL_REVISION_NUMBER != 1;
            }
        }

        public List<CopyrightNotice> CopyrightNotices => _copyrightNotices;
        private readonly List<CopyrightNotice> _copyrightNotices = new List<CopyrightNotice>
        {
            new CopyrightNotice(assemblyName: "Hardcodet.Wpf.TaskbarNotification", version: "1.0.8", year: 2016, license: License.BSD3),
            new CopyrightNotice(assemblyName: "log4net", year: 2015, license: License.Apache)
        };

        public AboutModel(IAssemblyHelper assemblyHelper)
        {
            _assemblyHelper = assemblyHelper;

            try
            {
                var viewModel = OptanePinningApiViewModel.GetPinningApiViewModel();
                var notice = new CopyrightNotice(assemblyName: "PinningServiceApi", version: viewModel.PinningVersion.ToString(), year: 2016, license: null);
                _copyrightNotices.Add(notice);
            }
            catch (Exception)
            {
            }
        }

        public AboutModel() : this(AssemblyHelper.Instance)
        {
        }
    }
}
