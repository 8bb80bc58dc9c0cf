/*
 * Totem marker with a crystal that is hidden while locked and rises 130 units when activated. It
 * gains a glowing aura and eyes when it is the last opened level. With animatedActivation the rise
 * is tweened and the aura waits one second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace map
{
    public class LevelEntryPointTotem : LevelEntryPoint {
        public RectTransform crystal;
        public RectTransform crystalAura;

        private Vector2 savedCrystalPosition;

        private Lerper activationLerper;


        public override void Awake()
        {
            base.Awake();
            // base.Awake has already run SetDeactivated, including this override, so the crystal
            // is hidden by now.
            savedCrystalPosition = crystal.anchoredPosition;
        }

        protected override void SetDeactivated()
        {
            base.SetDeactivated();

            crystal.gameObject.SetActive(false);
            crystalAura.gameObject.SetActive(false);
        }

        public override void SetActivated()
        {
            base.SetActivated();
            crystal.gameObject.SetActive(true);
            crystal.GetComponent<PNGAnimator>().Play();

            if ( animatedActivation )
            {

                if ( activationLerper == null )
                    activationLerper = this.gameObject.AddComponent<Lerper>();

                // The rise runs through a reused Lerper, so a crystal at (0, -50) ends at (0, 80).
                // In this case the eyes appear later, in _SetAsLastOpened.
                activationLerper.Lerp(crystal.anchoredPosition, crystal.anchoredPosition + new Vector2(0, 130), 1.5f, false, 0, (pos, finished) => {
                    crystal.anchoredPosition = pos;
                });
            }
            else
            {
                crystal.anchoredPosition += new Vector2(0, 130);
                eyes.gameObject.SetActive(true);
            }
        }

        public override void SetAsLastOpened()
        {
            if ( animatedActivation )
            {
                // Invoke finds the method by name, so renaming _SetAsLastOpened breaks the delayed
                // call.
                base.Invoke("_SetAsLastOpened", 1);
            }
            else
            {
                _SetAsLastOpened();
            }
        }

        void _SetAsLastOpened()
        {
            crystalAura.gameObject.SetActive(true);
            crystalAura.GetComponent<PNGAnimator>().Play();

            if (animatedActivation)
            {
                eyes.gameObject.SetActive(true);
            }
        }
    }
}
