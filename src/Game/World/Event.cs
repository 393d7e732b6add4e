/*
 * Shows a fixed sequence of interrupting dialogs at game start, one at a time. Manager keeps an
 * ordered list of IInterruptDialog objects and a cursor into it. Each call to execute asks the
 * dialog at the cursor whether it applies. If it does not, the cursor moves on at once; if it
 * does, the dialog instantiates its prefab under the given parent. When that prefab closes, the
 * dialog calls back into Manager, which advances the cursor and then fires the caller's exit
 * handler. When the login bonus dialog closes, its result is broadcast to every listed dialog
 * through OnEvent, and that message is the only thing that turns on the notification and version
 * update dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.World
{
    /// <summary>
    /// Only a container: it holds the message constant, the dialog base type, the concrete dialogs
    /// and the Manager that drives them.
    /// </summary>
    internal class Event
    {
        /// <summary>
        /// Used as the message key passed to OnEvent. It is a const so the dialogs can use it as a
        /// switch case label.
        /// </summary>
        public const string EVENT_LOGIN_BONUS = "isLoginBonusEnable";


        /// <summary>
        /// A dialog is used in two steps: check decides whether it should appear now, and exec
        /// shows it. Each subclass keeps a finalize callback that it fires at most once when its UI
        /// closes. Manager relies on that callback to advance to the next dialog.
        /// </summary>
        public abstract class IInterruptDialog
        {
            /// <summary>
            /// Called by Manager.execute right before exec. Some subclasses cache data here that
            /// exec later reads, so exec must not be called without a preceding check.
            /// </summary>
            public abstract bool check();

            /// <summary>
            /// The parent is the GameObject that the created prefab is attached under.
            /// </summary>
            public abstract void exec(UnityEngine.GameObject parent);
            /// <summary>
            /// The base version ignores every message, so only subclasses that override it react to
            /// broadcasts.
            /// </summary>
            public virtual void OnEvent(string msg, int param) { }
        }
        /// <summary>
        /// Shows the login bonus screen. The bool it reports on close is what Manager broadcasts to
        /// enable the later dialogs.
        /// </summary>
        private class LoginDialog : IInterruptDialog
        {
            /// <summary>
            /// Cleared after its first call, so a repeated exit from the bonus screen cannot
            /// advance Manager twice.
            /// </summary>
            protected Action<bool> m_onFinalize;

            public LoginDialog(Action<bool> onFinalize) { m_onFinalize = onFinalize; }

            public override bool check()
            {
                // Shown only once the player's tutorial progress has reached at least the
                // CARD_OPEN step.
                return EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.CARD_OPEN;
            }

            public override void exec(UnityEngine.GameObject parent)
            {
                // The prefab is loaded from Resources and cloned; the local position is read
                // before reparenting so the prefab's own y can be kept.
                UnityEngine.GameObject event_object = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/LoginBonus/LoginBonusCtrl"));
                UnityEngine.Vector3 defaultPos = event_object.transform.localPosition;
                event_object.transform.parent = parent.transform;
                // x is centred at 0, y keeps the prefab's value, and z is pushed to -500. The quiz
                // dialog uses -400, so the two differ in depth.
                event_object.transform.localPosition = new UnityEngine.Vector3(0, defaultPos.y, -500);


                // LoginBonusCtrl reports whether a bonus applies through this delegate, and that
                // value flows on to Manager.OnLoginDialogFinalize.
                event_object.GetComponent<LoginBonusCtrl>().initialize(new LoginBonusCtrl.OnLoginBonusExit(delegateLoginDialog));
            }

            /// <summary>
            /// Passes isBonus unchanged to the finalize callback, then drops the callback so later
            /// calls do nothing.
            /// </summary>
            private void delegateLoginDialog(bool isBonus)
            {
                if (m_onFinalize != null)
                {
                    m_onFinalize(isBonus);
                    m_onFinalize = null;
                }
            }
        }
        /// <summary>
        /// Shows event reward popups one after another: personal entries first, then daily, then
        /// total. Each popup's close handler opens the next one. The owner is notified only after
        /// the last popup closes, or at once if nothing is queued.
        /// </summary>
        private class EventDialog : IInterruptDialog
        {
            /// <summary>
            /// Makes sure the queue is built only on the first exec; a later exec resumes from the
            /// entries still waiting.
            /// </summary>
            private bool isCreateQueue = false;

            private PvnEventPresent m_pvnEvPresentData;
            private UnityEngine.Texture2D m_pvnEvPresentBanner;

            private List<PvnEventPresentPersonalData> m_pvnEventPersonalData;
            private List<UnityEngine.Texture2D> m_pvnEventPersonalTexture;

            private PvnEventPresentTotalData m_pvnEventTotalData;
            private UnityEngine.Texture2D m_pvnEventTotalTexture;

            /// <summary>
            /// Entries are consumed in FIFO order, one per popup, as nextPresentDialog runs.
            /// </summary>
            private Queue<PresentQueueData> m_presentQue = new Queue<PresentQueueData>();

            /// <summary>
            /// Holds the popup currently open and is set back to null when the sequence ends.
            /// </summary>
            private GuildEventDialog m_rankResult;

            protected Action m_onFinalize;

            public EventDialog(Action onFinalize) { m_onFinalize = onFinalize; }

            /// <summary>
            /// Besides answering, this caches all six values from GameManager into fields, and exec
            /// and the queue builder read those cached copies.
            /// </summary>
            public override bool check()
            {
                m_pvnEvPresentData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent();
                m_pvnEvPresentBanner = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner();

                m_pvnEventPersonalData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal();
                m_pvnEventPersonalTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner();

                m_pvnEventTotalData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal();
                m_pvnEventTotalTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner();

                // True if at least one reward kind has both its data and its banner. For example,
                // a null daily present with one personal entry and one personal banner still
                // returns true.
                if (m_pvnEvPresentData != null && m_pvnEvPresentBanner != null ||
                    m_pvnEventPersonalData.Count > 0 && m_pvnEventPersonalTexture.Count > 0 ||
                    m_pvnEventTotalData != null && m_pvnEventTotalTexture != null)
                    return true;
                else
                    return false;
            }

            public override void exec(UnityEngine.GameObject parent)
            {
                // Present Que에 이벤트 데이터들을 넣어준다.
                if (isCreateQueue == false)
                {
                    // Uses the data cached by check, which is why check must run first.
                    CreatePresentQue();
                    isCreateQueue = true;
                }

                // Starts the chain. Each later step is triggered by a popup's close delegate
                // rather than by Manager.
                nextPresentDialog(parent);
            }

            /// <summary>
            /// Builds one GuildEventDialog for the daily reward, passing the present, rank and
            /// date; its close delegate moves on to the next queued entry.
            /// </summary>
            private void CreatePvnEvPresent(UnityEngine.GameObject parent, PvnEventPresent pvnEvPresentData, UnityEngine.Texture2D pvnEvPresentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                // The transform.parent setter keeps the world transform, so the world z read here
                // becomes the local z, while x and y are reset to the parent's origin.
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                // Reparenting keeps the world scale and can change the local scale, so it is reset
                // to one.
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                m_rankResult.initialize(GuildEventDialog.RewardType.DAILY,
                                        pvnEvPresentData.present,
                                        pvnEvPresentData.rank,
                                        pvnEvPresentData.date,
                                        pvnEvPresentBanner,
                                        delegate()
                                        {
                                            // Capturing parent lets every popup in the chain
                                            // attach under the same GameObject.
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Same construction as the daily popup, but of type SCORE, passing the entry's score
            /// with 0 in the date slot.
            /// </summary>
            private void CreatePvnEvPresentPersonal(UnityEngine.GameObject parent, PvnEventPresentPersonalData presentData, UnityEngine.Texture2D presentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                // For SCORE, the third argument is the player's score rather than a rank.
                m_rankResult.initialize(GuildEventDialog.RewardType.SCORE,
                                        presentData.present,
                                        presentData.score,
                                        0,
                                        presentBanner,
                                        delegate()
                                        {
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Same construction again, but of type TOTAL, passing the rank with 0 in the date
            /// slot.
            /// </summary>
            private void CreatePvnEvPresentTotal(UnityEngine.GameObject parent, PvnEventPresentTotalData presentData, UnityEngine.Texture2D presentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                m_rankResult.initialize(GuildEventDialog.RewardType.TOTAL,
                                        presentData.present,
                                        presentData.rank,
                                        0,
                                        presentBanner,
                                        delegate()
                                        {
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Fixes the display order. For example, two personal entries plus a daily present and
            /// no total gives the queue P0, P1, DAILY, so three popups appear before finalize.
            /// </summary>
            private void CreatePresentQue()
            {
                m_presentQue.Clear();

                // Uses the same personal condition as check, so personal entries are queued only
                // when both lists are non-empty.
                if (m_pvnEventPersonalData.Count > 0 && m_pvnEventPersonalTexture.Count > 0)
                {
                    // The loop bound comes from a fresh GameManager call rather than the cached
                    // list. Each index i is later used on both the cached data list and the cached
                    // texture list, so both need an entry at every i.
                    for (int i = 0; i < EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count; i++)
                    {
                        PresentQueueData data = new PresentQueueData();
                        data.type = PresentType.PERSONAL;
                        data.index = i;

                        m_presentQue.Enqueue(data);
                    }
                }

                // The daily entry always uses index 0, because there is only one daily present.
                if (m_pvnEvPresentData != null && m_pvnEvPresentBanner != null)
                {
                    PresentQueueData data = new PresentQueueData();
                    data.type = PresentType.DAILY;
                    data.index = 0;

                    m_presentQue.Enqueue(data);
                }

                // The total banner is read again from GameManager here, while nextPresentDialog
                // passes the banner cached by check.
                if (m_pvnEventTotalData != null && EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null)
                {
                    PresentQueueData data = new PresentQueueData();
                    data.type = PresentType.TOTAL;
                    data.index = 0;

                    m_presentQue.Enqueue(data);
                }
            }

            /// <summary>
            /// Each call consumes one entry and opens one popup, or ends the sequence when the
            /// queue is empty.
            /// </summary>
            private void nextPresentDialog(UnityEngine.GameObject parent)
            {
                if (m_presentQue.Count > 0)
                {
                    // Dequeue happens before the popup is created, so a popup that closes
                    // re-enters this method with the next entry already at the head.
                    PresentQueueData queueData = m_presentQue.Dequeue();

                    if (queueData.type == PresentType.DAILY)
                    {
                        CreatePvnEvPresent(parent, m_pvnEvPresentData, m_pvnEvPresentBanner);
                    }
                    else if (queueData.type == PresentType.PERSONAL)
                    {
                        // A PERSONAL entry's index selects matching positions in the data list and
                        // the texture list.
                        CreatePvnEvPresentPersonal(parent, m_pvnEventPersonalData[queueData.index], m_pvnEventPersonalTexture[queueData.index]);
                    }
                    else if (queueData.type == PresentType.TOTAL)
                    {
                        CreatePvnEvPresentTotal(parent, m_pvnEventTotalData, m_pvnEventTotalTexture);
                    }
                    else
                    {
                        // Only reachable if a PresentType value outside the three handled ones is
                        // queued. The sequence is then ended rather than left waiting.
                        UnityEngine.Debug.LogError("Unknown Pvn Event Present Data.");
                        delegateEventDialog();
                    }
                }
                else
                {
                    // An empty queue, including one that was empty from the start, finishes the
                    // dialog right away.
                    delegateEventDialog();
                }
            }
            /// <summary>
            /// Ends the whole sequence: forgets the last popup and fires the owner's callback once.
            /// </summary>
            private void delegateEventDialog()
            {
                m_rankResult = null;

                if (m_onFinalize != null)
                {
                    m_onFinalize();
                    // Nulled so that any later call to this method leaves Manager untouched.
                    m_onFinalize = null;
                }
            }

            /// <summary>
            /// The numeric values are only labels; the queue order is set by CreatePresentQue, not
            /// by these numbers.
            /// </summary>
            private enum PresentType
            {
                PERSONAL = 0,
                DAILY = 1,
                TOTAL = 2,
            };

            /// <summary>
            /// index matters only for PERSONAL entries; the other types store 0.
            /// </summary>
            private class PresentQueueData
            {
                public PresentType type;
                public int index;
            };
        }
        /// <summary>
        /// Same queued-popup pattern as EventDialog, fed from one DefencePresentData and a single
        /// banner. Every popup it creates uses that one banner.
        /// </summary>
        private class DefPresentDialog : IInterruptDialog
        {
            private bool isCreateQueue = false;

            private DefencePresentData m_defPresentData;
            private UnityEngine.Texture2D m_defPresentBanner;

            private Queue<PresentQueueData> m_presentQue = new Queue<PresentQueueData>();

            private GuildEventDialog m_rankResult;

            protected Action m_onFinalize;

            public DefPresentDialog(Action onFinalize) { m_onFinalize = onFinalize; }

            /// <summary>
            /// Requires the banner plus at least one present kind; a personal list with one entry
            /// is enough when the others are null.
            /// </summary>
            public override bool check()
            {
                if ((m_defPresentData.dailyPresent != null ||
                    m_defPresentData.personalPresent.Count > 0 ||
                    m_defPresentData.totalPresent != null ||
                    m_defPresentData.teamPresent != null) &&
                    m_defPresentBanner != null)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// As in EventDialog, the queue is built once and later calls continue with what is
            /// left.
            /// </summary>
            public override void exec(UnityEngine.GameObject parent)
            {
                // Present Que에 이벤트 데이터들을 넣어준다.
                if (isCreateQueue == false)
                {
                    CreatePresentQue();
                    isCreateQueue = true;
                }

                nextPresentDialog(parent);
            }

            /// <summary>
            /// Mirrors EventDialog's daily popup, fed with the defence data's daily present.
            /// </summary>
            private void CreateDailyPresent(UnityEngine.GameObject parent, PvnEventPresent pvnEvPresentData, UnityEngine.Texture2D pvnEvPresentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                m_rankResult.initialize(GuildEventDialog.RewardType.DAILY,
                                        pvnEvPresentData.present,
                                        pvnEvPresentData.rank,
                                        pvnEvPresentData.date,
                                        pvnEvPresentBanner,
                                        delegate()
                                        {
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Mirrors EventDialog's personal popup, of type SCORE with a 0 date slot.
            /// </summary>
            private void CreatePersonalPresent(UnityEngine.GameObject parent, PvnEventPresentPersonalData presentData, UnityEngine.Texture2D presentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                m_rankResult.initialize(GuildEventDialog.RewardType.SCORE,
                                        presentData.present,
                                        presentData.score,
                                        0,
                                        presentBanner,
                                        delegate()
                                        {
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Mirrors EventDialog's total popup, of type TOTAL with a 0 date slot.
            /// </summary>
            private void CreateTotalPresent(UnityEngine.GameObject parent, PvnEventPresentTotalData presentData, UnityEngine.Texture2D presentBanner)
            {
                m_rankResult = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
                m_rankResult.transform.parent = parent.transform;
                m_rankResult.transform.localPosition = new UnityEngine.Vector3(0f, 0f, m_rankResult.transform.position.z);
                m_rankResult.transform.localScale = UnityEngine.Vector3.one;

                m_rankResult.initialize(GuildEventDialog.RewardType.TOTAL,
                                        presentData.present,
                                        presentData.rank,
                                        0,
                                        presentBanner,
                                        delegate()
                                        {
                                            nextPresentDialog(parent);
                                        }
                                       );
            }

            /// <summary>
            /// Queue order here is personal entries, then daily, total and team.
            /// </summary>
            private void CreatePresentQue()
            {
                m_presentQue.Clear();

                // Personal entries are queued by index, one per element of personalPresent.
                if (m_defPresentData.personalPresent.Count > 0)
                {
                    for (int i = 0; i < m_defPresentData.personalPresent.Count; i++)
                    {
                        PresentQueueData data = new PresentQueueData();
                        data.type = PresentType.PERSONAL;
                        data.index = i;

                        m_presentQue.Enqueue(data);
                    }
                }

                if (m_defPresentData.dailyPresent != null)
                {
                    PresentQueueData data = new PresentQueueData();
                    data.type = PresentType.DAILY;
                    data.index = 0;

                    m_presentQue.Enqueue(data);
                }

                if (m_defPresentData.totalPresent != null)
                {
                    PresentQueueData data = new PresentQueueData();
                    data.type = PresentType.TOTAL;
                    data.index = 0;

                    m_presentQue.Enqueue(data);
                }

                if (m_defPresentData.teamPresent != null)
                {
                    PresentQueueData data = new PresentQueueData();
                    data.type = PresentType.TEAM;
                    data.index = 0;

                    m_presentQue.Enqueue(data);
                }
            }

            /// <summary>
            /// Each case opens one popup, and that popup's close delegate calls this method again.
            /// </summary>
            private void nextPresentDialog(UnityEngine.GameObject parent)
            {
                if (m_presentQue.Count > 0)
                {
                    PresentQueueData queueData = m_presentQue.Dequeue();

                    switch (queueData.type)
                    {
                        case PresentType.DAILY:
                            {
                                CreateDailyPresent(parent, m_defPresentData.dailyPresent, m_defPresentBanner);
                                break;
                            }
                        case PresentType.PERSONAL:
                            {
                                // The index picks the personal present, but the banner is the
                                // shared one for every type.
                                CreatePersonalPresent(parent, m_defPresentData.personalPresent[queueData.index], m_defPresentBanner);
                                break;
                            }
                        case PresentType.TOTAL:
                            {
                                CreateTotalPresent(parent, m_defPresentData.totalPresent, m_defPresentBanner);
                                break;
                            }
                        case PresentType.TEAM:
                            {

                                break;
                            }
                        default:
                            {
                                UnityEngine.Debug.LogError("Unknown Pvn Event Present Data.");
                                delegateEventDialog();

                                break;
                            }
                    }
                }
                else
                {
                    delegateEventDialog();
                }
            }
            /// <summary>
            /// Ends the sequence the same way as in EventDialog: the popup reference is cleared and
            /// the owner's callback fires at most once.
            /// </summary>
            private void delegateEventDialog()
            {
                m_rankResult = null;

                if (m_onFinalize != null)
                {
                    m_onFinalize();
                    m_onFinalize = null;
                }
            }

            /// <summary>
            /// Adds TEAM to the three kinds that EventDialog uses.
            /// </summary>
            private enum PresentType
            {
                PERSONAL = 0,
                DAILY = 1,
                TOTAL = 2,
                TEAM = 3
            };

            private class PresentQueueData
            {
                public PresentType type;
                public int index;
            };
        }
        /// <summary>
        /// Shows a news notification. It applies only after the login bonus broadcast arrives with
        /// a non-zero value.
        /// </summary>
        private class NotificationDialog : IInterruptDialog
        {
            /// <summary>
            /// Starts false, so without the login bonus message check never passes.
            /// </summary>
            private bool m_IsEnable = false;
            protected Action m_onFinalize;

            public NotificationDialog(Action onFinalize) { m_onFinalize = onFinalize; }

            public override bool check()
            {
                return m_IsEnable;
            }

            /// <summary>
            /// The prefab is created unparented and driven through the NotificationManager
            /// singleton rather than through a returned component.
            /// </summary>
            public override void exec(UnityEngine.GameObject parent)
            {
                UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Notification"));

                // The close delegate is registered before Open, so the close event is caught
                // whenever Open finishes.
                EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(OnCloseComplete);
                EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"));
            }

            /// <summary>
            /// Both arguments are ignored; any close counts as the end of this dialog.
            /// </summary>
            private void OnCloseComplete(string msg, bool isChangeScene)
            {
                if (m_onFinalize != null)
                {
                    m_onFinalize();
                    m_onFinalize = null;
                }
            }
            /// <summary>
            /// Reacts only to EVENT_LOGIN_BONUS; other messages fall through with no effect.
            /// </summary>
            public override void OnEvent(string msg, int param)
            {
                switch(msg)
                {
                    case EVENT_LOGIN_BONUS:
                        // Any non-zero param enables the dialog. Manager sends 1 or 0.
                        m_IsEnable = param != 0;
                        break;
                }
            }
        }
        /// <summary>
        /// Offers an app update. It applies only when the login bonus broadcast enabled it and the
        /// native layer reports a newer app version.
        /// </summary>
        private class VersionUpdateDialog : IInterruptDialog
        {
            private bool m_IsEnable = false;
            protected Action m_onFinalize;

            public VersionUpdateDialog(Action onFinalize) { m_onFinalize = onFinalize; }

            public override bool check()
            {

                // Both parts must hold. With m_IsEnable false, the native version query is skipped
                // because && short-circuits.
                return m_IsEnable && NetworkNative.IsNewVersionAppExists();
            }

            public override void exec(UnityEngine.GameObject parent)
            {
                UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));

                // A yes/no dialog with a null title and the localized new-version message;
                // auto-destroy is set so the dialog removes itself when it closes.
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_STYLE.YESNO, null, GameString.GetString("SYS_NEW_VERSION"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                // The close delegate receives the chosen button as an int; only 1 opens the store.
                // The dialog finishes with either answer.
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                    delegate(System.Int32 result)
                    {
                        // 매장으로 이동하여 앱 업데이트
                        if (result == 1)
                            Native.launchMyselfMarket();

                        // Fired once whatever the answer, so declining the update still lets
                        // Manager move on.
                        if (m_onFinalize != null)
                        {
                            m_onFinalize();
                            m_onFinalize = null;
                        }
                    }
                );
            }
            /// <summary>
            /// Same handling as NotificationDialog, so the two become enabled or disabled together.
            /// </summary>
            public override void OnEvent(string msg, int param)
            {
                switch (msg)
                {
                    case EVENT_LOGIN_BONUS:
                        m_IsEnable = param != 0;
                        break;
                }
            }
        }
        // 로그인 퀴즈
        public class LoginQuizDialog : IInterruptDialog
        {
            /// <summary>
            /// Fired once by OnExit when the quiz prefab exits.
            /// </summary>
            protected Action m_onFinalize;

            public LoginQuizDialog(Action onFinalize) { m_onFinalize = onFinalize; }

            public override bool check()
            {
                // Shown only while PlayersStatus reports an active login quiz.
                return EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz;
            }

            public override void exec(UnityEngine.GameObject parent)
            {
                UnityEngine.GameObject event_object = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/LoginQuiz/LoginQuizManager"));
                UnityEngine.Vector3 defaultPos = event_object.transform.localPosition;
                event_object.transform.parent = parent.transform;
                // Positioned like the login bonus screen but at z -400 instead of -500.
                event_object.transform.localPosition = new UnityEngine.Vector3(0, defaultPos.y, -400);


                // Verify receives OnExit as the exit callback, which in turn notifies Manager.
                event_object.GetComponent<LoginQuizManager>().Verify(OnExit);
            }

            /// <summary>
            /// Public, so code outside this class can also end the quiz step. The null check makes
            /// any second call do nothing.
            /// </summary>
            public void OnExit()
            {
                if (m_onFinalize != null)
                {
                    m_onFinalize();
                    m_onFinalize = null;
                }
            }
        }

        /// <summary>
        /// 게임 시작시 잠시 끼어드는 이벤트
        /// </summary>
        public class Manager
        {
            /// <summary>
            /// Signature of the caller's handler, run each time a shown dialog finishes.
            /// </summary>
            public delegate void OnDialogExit();

            /// <summary>
            /// Replaced on every execute call, so only the handler from the latest call is fired.
            /// </summary>
            private OnDialogExit m_onDialogExit;

            /// <summary>
            /// The order of entries is the order dialogs are considered in.
            /// </summary>
            private List<IInterruptDialog> m_dialogList = new List<IInterruptDialog>();

            /// <summary>
            /// Cursor into m_dialogList. It moves when a check fails and, for a shown dialog, when
            /// that dialog's finalize callback runs.
            /// </summary>
            private int m_execCount;

            /// <summary>
            /// Returns the live list, so changes made through it affect the sequence.
            /// </summary>
            public List<IInterruptDialog> dialogList
            {
                get
                {
                    return m_dialogList;
                }
            }

            public Manager()
            {
            }

            /// <summary>
            /// Builds the sequence: login bonus, login quiz, event rewards, notification, version
            /// update. Because only the login bonus step sends EVENT_LOGIN_BONUS, the last two can
            /// appear only if the login bonus dialog was shown and then closed.
            /// </summary>
            public void Initialize()
            {
                m_dialogList.Clear();

                // Login has its own finalize so it can broadcast the bonus flag before advancing.
                m_dialogList.Add(new LoginDialog(OnLoginDialogFinalize));
                m_dialogList.Add(new LoginQuizDialog(OnFinalizeLoginQuiz));
                #region 길드 이벤트를 보여준다.
                m_dialogList.Add(new EventDialog(OnFinalize));
                #endregion

                // 노티 다이얼로그
                m_dialogList.Add(new NotificationDialog(OnFinalize));

                // 버전 업데이트 다이얼로그
                m_dialogList.Add(new VersionUpdateDialog(OnFinalize));
            }

            /// <summary>
            /// True while the cursor is still inside the list. With five dialogs, this holds for
            /// cursor values 0 to 4.
            /// </summary>
            public bool checkRest()
            {
                // Callers should test this before execute, because execute indexes the list
                // directly and throws once the cursor equals Count.
                return m_dialogList.Count > m_execCount ;
            }

            /// <summary>
            /// Returns true when a dialog is now showing, in which case the caller should wait for
            /// its handler. Returns false when the dialog was skipped and the caller can call again
            /// right away.
            /// </summary>
            public bool execute(UnityEngine.GameObject parent, OnDialogExit _handle)
            {
                // Stored before the check, so a dialog that finishes during exec still reaches
                // this handler.
                m_onDialogExit = _handle;

                IInterruptDialog target = m_dialogList[m_execCount];

                // 해당 체크를 통과하면 다이얼로그를 수행하고, 아니라면, 바로 다음 체크로 이동한다.
                if (target.check())
                {
                    // The cursor is not advanced here; it moves in OnFinalize once the dialog
                    // closes.
                    target.exec(parent);

                    return true;
                }
                else
                {
                    // A skipped dialog advances the cursor but never calls the exit handler.
                    m_execCount++;
                    return false;
                }
            }

            // 로그인 다이얼로그 : 종료될 경우 다음 다이얼로그 수행을 명령
            private void OnLoginDialogFinalize(bool isLoginBonusEnable)
            {
                // Every listed dialog gets the flag; those that keep the base OnEvent ignore it.
                foreach (var item in m_dialogList)
                {
                    item.OnEvent(EVENT_LOGIN_BONUS, isLoginBonusEnable ? 1 : 0);
                }
                // Advancing after the broadcast means later dialogs already see the updated flag
                // when their check runs.
                OnFinalize();
            }

            //로그인 퀴즈 다이얼그 : 종료되었을 경우 다음 다이얼로그 수행을 명령
            public void OnFinalizeLoginQuiz()
            {
                // Needs no extra work beyond the common finalize.
                OnFinalize();
            }

            //로그인 퀴즈 정답 여부 다이얼로그 : 종료 되었을 경우 (로그인 퀴즈 종료 및 이벤트 팝업 종료) 다음 다이얼로그 수행을 명령
            public void OnFinalizeLoginQuizResult()
            {
                // Does the same as OnFinalizeLoginQuiz. Calling it as well as the quiz's own
                // finalize would advance the cursor twice.
                OnFinalize();
            }

            // 기타 다이얼로그 : 종료될 경우 외부에 다이얼로그 수행 대기중임을 명령
            private void OnFinalize()
            {
                // This is the only place a shown dialog moves the cursor. A dialog that never
                // fires its callback therefore keeps the sequence on that dialog.
                m_execCount++;

                // The handler is not cleared here, so it stays set until the next execute replaces
                // it.
                if (m_onDialogExit != null) m_onDialogExit();
            }
        }
    }
}
