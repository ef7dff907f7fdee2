/*
 * Binds three resource buttons on a pooled UI entity to the RadioTower it currently targets. Each
 * click sends one resource type to target.OnCommand, and does nothing while target is null.
 * Releasing the entity to the pool clears target. Fetching it resets the scale for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GartaLin.Classes
{
    public class UIRadioEntity : Entity
    {
        public RadioTower target;

        public Button foodButton;
        public Button woodButton;
        public Button goldButton;

        public UIRadioEntity()
        {

        }

        public override void Awake()
        {
            base.Awake();

            // The listeners are added once in Awake and stay for the object's whole life. Across
            // pool reuse only target changes.
            foodButton.onClick.AddListener(onFoodButtonClick);
            woodButton.onClick.AddListener(onWoodButtonClick);
            goldButton.onClick.AddListener(onGoldButtonClick);
        }

        void onFoodButtonClick()
        {
            if (target != null)
                target.OnCommand(Resource.eType.FOOD);
        }

        void onWoodButtonClick()
        {
            // The wood button sends MATERIALS, not a separate wood type.
            if (target != null)
                target.OnCommand(Resource.eType.MATERIALS);
        }

        void onGoldButtonClick()
        {
            if (target != null)
                target.OnCommand(Resource.eType.GOLD);
        }

        public override void OnPoolRelease()
		{
			base.OnPoolRelease();
            // Clearing target stops a recycled entity from sending commands to the tower it served
            // before.
            target = null;
		}

		public override void OnPoolFetch()
		{
			base.OnPoolFetch();
			// The scale is reset to one so a scale left over from a previous use does not carry
			// over into the next one.
			GetComponent<RectTransform>().localScale = Vector3.one;
		}
    }
}
