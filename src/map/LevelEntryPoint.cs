/*
 * Base for a level marker on the map. It starts locked, and its buttons start the level named by
 * levelID once SetActivated makes them interactable. DrawLaserBeam stretches a line from this
 * marker to another one, optionally growing it with a Lerper. Subclasses decide what being the
 * last opened level looks like.
 */
using UnityEngine;
using UnityEngine.UI;

namespace map
{
    public abstract class LevelEntryPoint : MonoBehaviour
    {
        public string levelID;
        public Button levelButton;
        public Button alternativeLevelButton;

        public LineRenderer laserBeam;
        public RectTransform laserBeamStartPoint;
        public RectTransform laserBeamFinishPoint;

        public GameObject eyes;

        private Lerper laserLerper;

        private bool shouldDrawLaser;
        private LevelEntryPoint totem;

        [HideInInspector]
        public bool animatedActivation;

        // Use this for initialization
        public virtual void Awake()
        {
            laserLerper = null;
            shouldDrawLaser = false;

            if (levelButton != null)
            {
                // The listener reads levelID at click time, so a later change of the field is
                // honoured.
                levelButton.onClick.AddListener(() =>
                {
                    LevelScript.StartLevel(levelID);
                });
            }
            if (alternativeLevelButton != null)
            {
                alternativeLevelButton.onClick.AddListener(() =>
                {
                    LevelScript.StartLevel(levelID);
                });
            }

            // Every marker begins locked, with eyes hidden, until the map scene activates it.
            SetDeactivated();
        }

        protected virtual void SetDeactivated()
        {
            if (levelButton != null)
            {
                levelButton.interactable = false;
            }
            if (alternativeLevelButton != null)
            {
                alternativeLevelButton.interactable = false;
            }

            if ( this.eyes != null )
            {
                this.eyes.gameObject.SetActive(false);
            }
        }

        public virtual void SetActivated()
        {
            if (levelButton != null)
            {
                levelButton.interactable = true;
            }
            if (alternativeLevelButton != null)
            {
                alternativeLevelButton.interactable = true;
            }
        }

        /// <summary>
        /// laserBeam must already be set; the map scene assigns a fresh instance just before
        /// calling this.
        /// </summary>
        public void DrawLaserBeam(LevelEntryPoint totem, bool animated = false)
        {
            shouldDrawLaser = true;
            this.totem = totem;

            laserBeam.gameObject.SetActive(true);
            var myCanvas = GetComponentInParent<Canvas>();
            var myCamera = myCanvas.worldCamera;

            laserBeam.useWorldSpace = false;
            laserBeam.transform.position = Vector3.zero;

            // Dividing by the canvas scale factor turns world positions into canvas units for the
            // local-space line: with scale 2, a point at (400, 300) becomes (200, 150).
            var pos = laserBeamStartPoint.position / myCanvas.scaleFactor;
            var otherPos = totem.laserBeamFinishPoint.position / myCanvas.scaleFactor;

            laserBeam.SetPosition(0, pos);
            laserBeam.SetPosition(1, otherPos);

            if(animated)
            {
                // In the animated case the far end first collapses onto the start, and the
                // Lerper's callback then moves it toward the other marker. One Lerper is added per
                // marker and reused.
                laserBeam.SetPosition(1, pos);

                if (laserLerper == null)
                    laserLerper = this.gameObject.AddComponent<Lerper>();

                laserLerper.Lerp(pos, otherPos, 2.5f, false, 0.6f, (newPos, finished) => {
                    laserBeam.SetPosition(1, newPos);
                });
            }
        }


        public abstract void SetAsLastOpened();
    }
}
