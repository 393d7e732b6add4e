/*
 * Runs the age-check and age-setting flows and reports each outcome through a callback. CheckAge
 * answers at once without any request. SetAge sends the year and month, shows a dialog for the
 * outcome, and calls onComplete only after that dialog closes or a retry succeeds.
 */
using System;

namespace Game.User
{
    public class Info
    {
        // Procedure for check user age
        public static void CheckAge(Action<int> onComplete)
        {
            // Always reports RESULT_YET straight away, so callers always proceed as if no age has
            // been registered.
            onComplete(CheckUserAgeAction.RESULT_YET);
        }

        // Procedure for set user age
        public static void SetAge(int year, int month, Action<int> onComplete)
        {
            NetworkRequestManager.GetInstance().RequestSetUserAge(year, month, 
            (r) =>{ 
                if (r < 0)
                {
                    switch (r)
                    {
                        // Codes -1 to -3 show the age error dialog, which destroys itself on
                        // close, and then report -1.
                        case -3:
                        case -2:
                        case -1:
                            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
                            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("TUTORIAL_AGE_ERROR"));
                            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate ((int buttonCode)=>{
                                onComplete(-1);
                            });
                            break;
                        // Other negative codes show the network error dialog. Button 0 gives up
                        // with -1; any other button retries with the same year, month and
                        // callback, so onComplete runs only once the retry ends.
                        default:
                            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, r, 
                            (int button) => {
                                if(button == 0) {
                                    onComplete(-1);
                                } else {
                                    SetAge(year, month, onComplete);
                                }
                            });
                            break;
                    }
                } else {
                    // A non-negative result shows the confirmation dialog and passes the original
                    // result code to onComplete when it closes.
                    UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("SYS_AGE_SET_AFTER"));
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate ((int buttonCode)=>{
                        onComplete(r);
                    });
                }
            });
        }
    }
}
