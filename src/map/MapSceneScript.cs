/*
 * Drives the level map. On Start it walks the chain of opened levels from saved progress,
 * activating each marker, joining consecutive opened markers with laser beams and animating what
 * was newly opened. It then scrolls to the last played level. Next it shows either the rate-us
 * prompt or the elixir gift, schedules the next free elixir and rebuilds local notifications. It
 * also shifts the background while scrolling, opens the quit dialog on Escape and starts a
 * feedback email.
 */
using UnityEngine;
using dialogs;
using ru.cyrifen.unity.notifications;

namespace map
{
    /// <summary>
    /// Stored in PlayerPrefs as its integer value, so the order of the members must stay as it is.
    /// </summary>
    public enum RateUsStatus {
        NONE,
        SCHEDULED,
        NAGGED
    };

    public class MapSceneScript : MonoBehaviour, IUICameraAttachable
    {
        public UnityEngine.UI.RawImage backgroundImage;
        public RectTransform scrolledContents;
        public UnityEngine.UI.ScrollRect scroller;
        public Sprite elixirIcon;

        public GameObject laserBeamPrefab;
        public RectTransform laserBeamsContainer;

        public void AttachUICamera(Camera uicamera)
        {
            GetComponent<Canvas>().worldCamera = uicamera;
        }

        public void OnLayersDragged(Vector2 pos)
        {
            var newPos = backgroundImage.uvRect;
            // Turns the horizontal scroll value into a texture offset: content 3000 wide,
            // background 1000 wide and pos.x 0.5 give 0.5 × 2000 / 1000 = 1.0.
            newPos.x = pos.x * (scrolledContents.rect.width - backgroundImage.rectTransform.rect.width) / backgroundImage.rectTransform.rect.width;
            backgroundImage.uvRect = newPos;
        }

        public void Start()
        {

            var myCamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();

            AttachUICamera(myCamera);

            LevelScript.startWithElixir = null;

            var progress = GameSettings.settings.LoadGameProgress();

            LevelEntryPoint lastPlayedLevel = null;

            LevelEntryPoint current = FindLevelEntryPoint(progress.NextLevelID());

            // Each pass handles one opened level and then steps to the next. The walk ends at the
            // first level not opened, at a level with no marker, or when progress reports no more
            // levels.
            while (true)
            {
                bool isNew = false;

                if (!progress.IsLevelOpened(current.levelID, out isNew))
                    break;

                if( isNew && progress.newLevelOpenedFlag )
                {
                    // Set before SetActivated, which reads it to choose the animated rise.
                    current.animatedActivation = true;
                    current.SetActivated();
                    current.SetAsLastOpened();
                }
                else
                if (isNew)
                {
                    current.SetActivated();
                    current.SetAsLastOpened();
                }
                else
                {
                    current.SetActivated();
                }


                if (progress.lastPlayedLevel != null && progress.lastPlayedLevel == current.levelID)
                    lastPlayedLevel = current;

                try
                {
                    var other = progress.NextLevelID(current.levelID);
                    isNew = false;

                    // A beam is made only when the following level is also opened, so the last
                    // opened marker gets none.
                    if (!progress.IsLevelOpened(other, out isNew))
                        break;

                    var otherTotem = FindLevelEntryPoint(other);

                    if (otherTotem == null)
                        break;

                    CreateLaserBeamForTotem(current);

                    // The beam grows only when the following level is new and the new-level flag
                    // is set.
                    if (isNew && progress.newLevelOpenedFlag)
                    {
                        current.DrawLaserBeam(otherTotem, true);
                    }
                    else
                    {
                        current.DrawLaserBeam(otherTotem);
                    }

                    current = otherTotem;
                }
                catch (Progress.NoMoreLevelsException)
                {
                    break;
                }
            }


            if (lastPlayedLevel != null)
            {
                var lastPlayedTransform = lastPlayedLevel.GetComponent<RectTransform>();
                var fieldTransform = scroller.content;

                // Shifts the content so the marker sits mid-screen: marker x 1500, screen 1080
                // wide and scale 1.5 give -1500 + 540 / 1.5 = -1140. A positive result, as for a
                // marker near the left edge, is clamped to zero.
                var newPosition = new UnityEngine.Vector3(-lastPlayedTransform.localPosition.x + UnityEngine.Screen.width / 2 / this.GetComponent<Canvas>().scaleFactor, 0, 0);
                if (newPosition.x > 0)
                    newPosition = UnityEngine.Vector3.zero;

                fieldTransform.localPosition = newPosition;
            }

            // Cleared only after every marker in the walk has read it.
            progress.newLevelOpenedFlag = false;


            // An unset key reads as 0, which is NONE.
            RateUsStatus status = (RateUsStatus)PlayerPrefs.GetInt("rate_us");

            if ( status == RateUsStatus.SCHEDULED )
            {
                DialogManager.CreateAlert(Localizer.LocalizedText("alert_rate_us_title"), Localizer.LocalizedText("alert_rate_us_msg"), Localizer.LocalizedText("alert_rate_us_btn"), (dialog) =>
                {
                    var alert = dialog.GetComponent<Dialog_Alert>();
                    alert.hidesTopPanel = true;
                    alert.alertCloseHandler = (a, buttonIndex) =>
                    {
                        // Button index 1 records that the player has been asked and opens the
                        // store page. Any other answer returns the status to NONE.
                        if (buttonIndex == 1 )
                        {
                            PlayerPrefs.SetInt("rate_us", (int)RateUsStatus.NAGGED);
                            PlayerPrefs.Save();
                            Application.OpenURL("market://details?id=ru.cyrifen.plopandsparky");
                        }
                        else
                        {
                            PlayerPrefs.SetInt("rate_us", (int)RateUsStatus.NONE);
                            PlayerPrefs.Save();
                        }
                    };
                    DialogManager.PresentDialog(dialog);
                });
                // Showing the prompt skips the elixir and notification steps for this visit.
                return;
            }


            if (GameSettings.settings.IsItTimeToGiveElixir() )
            {
                // After the increment the count is positive for any non-negative start, so the
                // unused-elixir reminders below are the ones scheduled.
                GameSettings.settings.ScheduleTimeToGiveElixir(null);
                GameSettings.settings.elixirs += 1;
                RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, "GIVE_ELIXIR", string.Empty, 0, string.Empty);

                DialogManager.CreateAlert(Localizer.LocalizedText("alert_elixir_found_title"), null, Localizer.LocalizedText("alert_elixir_found_btn"), (dialog) =>
                {
                    var alert = dialog.GetComponent<Dialog_Alert>();
                    alert.hidesTopPanel = true;
                    alert.hideCloseButton = true;
                    alert.icon = elixirIcon;
                    DialogManager.PresentDialog(dialog);
                });
            }
            else
            if (GameSettings.settings.elixirs == 0 && !GameSettings.settings.ElixirScheduled() )
            {
                // A new elixir is scheduled one day from now only when the player has none and
                // none is pending.
                var date = System.DateTime.Now.AddDays(1); // through 24 hours
                GameSettings.settings.ScheduleTimeToGiveElixir(date);
            }

            // All pending notifications are dropped and then rebuilt from the current elixir
            // state.
            CyrifenLocalNotifications.ClearAllLocalNotifications();
            CyrifenLocalNotifications.CancelAllLocalNotifications();

            if (GameSettings.settings.elixirs == 0 && GameSettings.settings.ElixirScheduled() )
            {
                GameSettings.settings.ScheduleFoundElixirNotifications();
            }
            else
            if ( GameSettings.settings.elixirs > 0 )
            {
                GameSettings.settings.ScheduleUnusedElixirNotifications();
            }
        }

        public void Update()
        {
            // On Android the back button arrives as Escape.
            if (Input.GetKeyDown(KeyCode.Escape))
                DialogManager.PresentDialog(DialogManager.DialogType.Quit);
        }

        private void CreateLaserBeamForTotem(LevelEntryPoint totem)
        {
            var currentLaserBeam = Instantiate(laserBeamPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            currentLaserBeam.transform.SetParent(laserBeamsContainer);
            // SetParent keeps the world transform and adjusts local scale to match the container,
            // so resetting it to one keeps the prefab at its own size inside the container.
            currentLaserBeam.transform.localScale = Vector3.one;
            // Replaces whatever beam the marker had, so each marker draws with its own instance.
            totem.laserBeam = currentLaserBeam.GetComponent<LineRenderer>();
        }

        private LevelEntryPoint FindLevelEntryPoint(string levelID)
        {
            // A linear search over active child markers on every call; the first match wins, and
            // null means no marker has that ID.
            var points = GetComponentsInChildren<LevelEntryPoint>();
            foreach (var p in points)
            {
                if (p.levelID == levelID)
                    return p;
            }

            return null;
        }
        public void OnSendFeedbackButtonClick() {
            string s = WWW.EscapeURL(Localizer.LocalizedText("feedback_subject") + " [" + SystemInfo.deviceUniqueIdentifier);
            // EscapeURL encodes spaces as plus signs, which do not mean a space in a mailto URL,
            // so they become %20.
            string url = "mailto:support@feedback.example?subject=" + s.Replace("+", "%20") + " ]";
            Application.OpenURL(url);
        }
    }
}
