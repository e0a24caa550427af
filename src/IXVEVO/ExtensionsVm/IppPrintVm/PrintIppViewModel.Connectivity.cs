using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Roam;
using Newtonsoft.Json;
using IXVEVO.Jarvis.SysUtils;
#if __ANDROID__
using Android.Content;
#endif
#if __IOS__ || __MACOS__
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
#endif
#if __ANDROID__ || __IOS__
using CoreGraphics;
#endif
namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public partial class PrintIppViewModel : BindableBase
    {
        public enum RenderFlagsTmp
        {
            AUTO_ROTATE = 0x1,
            CENTER_VERTICAL = 0x2,
            CENTER_HORIZONTAL = 0x4,
            ROTATE_BACK_PAGE = 0x8,
            BACK_PAGE_PREROTATED = 0x10,
            AUTO_SCALE = 0x20,
            AUTO_FIT = 0x40,
            PORTRAIT_MODE = 0x80,
            LANDSCAPE_MODE = 0x100,
            CENTER_ON_ORIENTATION = 0x200
        }
        private enum RotationAlgorithmOpts
        {
            DO_NOTHING = 0,
            SAVE__ROTATE = 1,
            SAVE__SCALE = 2,
            SAVE__ROTATE_SCALE = 3,
            FIT__ROTATE = 4,
            MAXIMIZE_SCALING__SCALE = 5,
            MAXIMIZE_SCALING__ROTATE_SCALE = 6
        };

        public async Task<bool> SetOptimizedConnectivity()
        {
            _logger?.LogEnter();
            try
            {
                var roamClient = await CreateRoamSwaggerClient(_httpProvider);
                if (roamClient is null)
                    return false;

                var user = await roamClient.GetUserSelfAsync();
                if (user?.StatusCode == 200)
                {
                    _logger?.LogInfo(("got GetUserSelfAsync result 200."));
                    var accountId = user.Result.AccountId;

                    var account =
                        await roamClient.GetAccountAsync(roamClient.Client.AuthorizationHeader.Value ?? "",
                            accountId);
                    if (account?.Result != null && account.StatusCode == 200)
                    {
                        _logger?.LogInfo(("got GetAccountAsync result 200."));
                        var roamOptimizeConnectivity = account.Result.AllowPersistentConnectionProfile ?? false;

                        if (!roamOptimizeConnectivity)
                        {
                            _logger?.LogInfo("got GAllowPersistentConnectionProfile result " + roamOptimizeConnectivity + ".");
                            AccountDetail accountConnectivity = new AccountDetail()
                            {
                                AllowPersistentConnectionProfile = true
                            };

                            var resAccountConnectivity = await roamClient.PatchAccountAsync(accountConnectivity,
                                roamClient.Client.AuthorizationHeader.Value ?? "",
                                accountId);
                            _logger?.LogInfo($"response LastupdatedTIme:{resAccountConnectivity?.Result?.LastUpdatedTime} :{resAccountConnectivity?.StatusCode}");
                            if (resAccountConnectivity?.StatusCode == 200)
                            {
                                _logger?.LogInfo("return true ");
                                return true;
                            }
                        }

                        _logger?.LogInfo("return roamOptimizeConnectivity:" + roamOptimizeConnectivity + " ");
                        return roamOptimizeConnectivity;
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogException("invalid response", e);
            }
            finally
            {
                _logger?.LogExit();
            }

            return false;
        }
    }
}
