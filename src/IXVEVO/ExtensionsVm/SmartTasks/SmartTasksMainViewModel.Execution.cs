/*
 * Loads and runs smart tasks (shortcuts). LoadSmartTasksForExecution refreshes shortcuts behind an
 * internet check and navigates back on failure when started from the smart task page.
 * ExecuteShortcutAsync runs an optional print step through a caller-supplied callback, then,
 * behind an internet check, connects any save-to repository, creates a job, uploads pages for
 * cloud destinations, and ends or cancels the job. Outcomes reach the caller through
 * postExecuteAction, except when the user is signed out or printing fails.
 */
using IXVEVO.Jarvis.Storage;
using IXVEVO.SmartTasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis;

namespace IXVEVO.ExtensionsVm.SmartTasks 
{
    public partial class SmartTasksMainViewModel : BindableBase
    {
        private bool IsPrivatePickup()
        {
            // A null CurrentDevice yields false, because comparing with true rejects null.
            return CurrentDevice?.IsClaimedPrinter == true && CurrentDevice?.IsCloudPullEnabled == true;
        }

        public static int VaultDefaultTimeout = 20;
        public static int SessionDefaultTimeout = 20;
        public static int TenzingDefaultTimeout = 30;

        /// <summary>
        /// Being async void, callers cannot await completion or catch its exceptions.
        /// </summary>
        public async void LoadSmartTasksForExecution()
        {
            bool success = false;

            await this.CheckInternet(async () =>
            {
                await RefreshShortcutsAsync(async result => {
                    await Task.Delay(0);

                    if (!result)
                    {
                        Logger?.LogError("LoadSmartTasksForExecution(): Failed to refresh shortcuts");
                        
                        // Navigates back only when the run was started from the smart task page.
                        if (IsExecutedFromSmartTaskPage)
                            Navigation?.GoBack();
                    }
                    else
                    {
                        success = true;
                    }
                });
            },
            () =>
            {
                // Second delegate is the no-internet path, which also navigates back.
                if (IsExecutedFromSmartTaskPage)
                    Navigation?.GoBack();
            });
        }

        public async Task ExecuteShortcutAsync(ShortcutViewModel sc, Action<bool, bool> postExecuteAction, List<IHPFile> files, Func<Action<bool>, Task> printTask)
        {
            Logger?.LogEnter();

            // Missing shortcut or empty file list reports (false, false) before any work.
            if (sc == null || files == null || !files.Any())
            {
                Logger?.LogError("Invalid input");
                postExecuteAction?.Invoke(false, false);
                Logger?.LogExit();
                return;
            }

            // When signed out, it returns without calling postExecuteAction, so the caller gets no
            // outcome.
            if (!IsSignedIn)
            {
                Logger?.LogExit();
                return;
            }

            bool? printResult = null;
            bool printed;

            bool canPrint = false;

            // Printing is attempted only when print is selected, not skipped by the user, and a
            // printTask is supplied.
            if (sc.Destinations.Print.IsSelected && !sc.Destinations.Print.IsSkippedByUser && printTask != null)
            {
                canPrint = true;
                await printTask((result) => {

                    printResult = result;
                });

                // Polls every 100 ms until the callback sets printResult, so printTask must
                // eventually invoke it.
                while (!printResult.HasValue)
                {
                    await Task.Delay(100);
                }
            }
            // When no print was attempted, printResult is null and printed becomes false.
            printed = printResult.GetValueOrDefault();

            if (canPrint && !printed)
            {
                // The skip button is offered only when email or save-to is also selected; the
                // caller is not notified here.
                this.ShowPvemSkipButton = false;
                if (sc?.Destinations?.Email?.IsSelected == true || sc?.Destinations?.SaveTo?.IsSelected == true)
                {
                    this.ShowPvemSkipButton = true;
                }

                this.ShowCancelPrintErrorModal = true;
                Logger?.LogExit();
                return;
            }

            await this.CheckInternet(    
            async () =>//internet check for email and cloud destinations
            {
                if (sc.Destinations.SaveTo.IsSelected)//save to cloud, connent to repository first
                {
                    // For example, destinations A and B give the repository name "A+B".
                    var repositoryName = string.Join("+", sc.Destinations.SaveTo.SelectedDestinations);
                    await ConnectRepositoryDestinationAsync(repositoryName);
                }

                await InternalCreateSmartTaskJobAsync(sc, printed, async (job) =>
                {
                    if (job == null)
                    {
                        postExecuteAction?.Invoke(false, false);
                        return;
                    }

                    // A job already Completed counts as success without uploading pages.
                    if (job.State == StateCode.Completed.ToString())
                    {
                        postExecuteAction?.Invoke(true, true);
                        return;
                    }

                    // If no cloud destination is selected or the upload fails, the job is
                    // cancelled and reported as (false, true).
                    if (sc.Destinations.HasCloudSelected && await InternalUploadJobPagesAsync(job, files))
                    {
                        await this.InternalEndSmartTaskJobAsync(job, async (result) =>
                        {
                            if (result)
                            {
                                postExecuteAction?.Invoke(true, true);
                            }
                            else
                            {
                                // Ending failed, so the job is cancelled; the second flag is true
                                // on every path after a job exists.
                                await InternalCancelSmartTaskJobAsync(job, r => { postExecuteAction?.Invoke(false, true); });
                            }
                        });
                    }
                    else
                    {
                        await InternalCancelSmartTaskJobAsync(job, r => { postExecuteAction?.Invoke(false, true); });
                    }
                });
            }, null);


            Logger?.LogExit();
        }        
    }
}
