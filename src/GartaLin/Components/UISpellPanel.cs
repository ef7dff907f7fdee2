/*
 * Drives the spell bar: a fill image shows the spell points, and a row of slot medals sits along
 * it at each spell's point threshold. Awake subscribes to kernel events that move and skin slots,
 * toggle their availability, react to spells starting and stopping, and answer position queries.
 * Clicks arrive from UISpellSlot as events and leave as StartSpellCmd. The spell service later
 * reports the start back through OnSpellStartedEvent. Update polls the same service each frame to
 * drain the fill of running spells.
 */
using System;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using uFrame.Attributes;
using uFrame.IOC;
using GartaLin.Components;
using GartaLin;
using UnityEngine.EventSystems;
namespace GartaLin.Components
{
	public class UISpellPanel : uFrameComponent
	{
		public enum eSpellPanelMode
		{
			VERTICAL,
			HORIZONTAL
		}

		/// <summary>
		/// Set in Awake, so it points at whichever panel woke last.
		/// </summary>
		public static UISpellPanel instance;
		public eSpellPanelMode workingMode = eSpellPanelMode.HORIZONTAL;
		public Image fillImage;
		public UISpellSlot[] slots;
		public Sprite[] OnSprites;
		public Sprite[] OffSprites;
		private SpellService _spellService;

		public SpellService spellService
		{
			get
			{
				// Resolved on first use rather than in Awake, so Update does not touch it until
				// the kernel is loaded.
				if( this._spellService == null )
					this._spellService = uFrameKernel.Container.Resolve<SpellService>();
				return this._spellService;
			} 
		}

		public Sprite GetSpellSprite( eSpellType spellType )
		{
			// Matches by sprite name, e.g. a spell type FIRE looks for "fire_on"; returns null
			// when no sprite matches.
			return this.OnSprites.Where( x => x.name == spellType.ToString().ToLower() + "_on" ).FirstOrDefault();
		}

		public new void Awake()
		{
			instance = this;
			// Clicks on UNAVAILABLE or RUNNING slots are ignored here, so a running spell cannot
			// be restarted from the UI.
			this.OnEvent<UISpellSlotClickedEvent>().Subscribe( x => {
				if( slots[x.slotIdx].state == UISpellSlot.eState.AVAILABLE )
					TryClick( x.slotIdx );
				return;
			});

			// Every slot bound to the started spell type goes RUNNING and gets a one-shot and a
			// looping icon effect at its first child.
			this.OnEvent<OnSpellStartedEvent>().Subscribe( x => {
				for( int i = 0 ; i < slots.Length ; i++ )
				{
					if( slots[i].spellType == x.spellType )
						{
							slots[i].SetState( UISpellSlot.eState.RUNNING );
							Publish( new PlayFXCmd() { fxName = "fx-icon", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0f } );
							Publish( new PlayFXCmd() { fxName = "fx-icon-loop", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0f } );
						}
				}
				return;
			});

			this.OnEvent<OnSpellStoppedEvent>().Subscribe( x => {
				for( int i = 0 ; i < slots.Length ; i++ )
				{
					// On stop, the service decides whether the slot is usable again: full fill and
					// AVAILABLE if it is, empty fill and UNAVAILABLE if not; either way the slot's
					// effects are stopped.
					if( slots[i].spellType == x.spellType && spellService.IsAvalible( x.spellType ) )
						{
							slots[i].SetState( UISpellSlot.eState.AVAILABLE );
							slots[i].active.fillAmount = 1f;
							Publish( new StopFxCmd() { owner = slots[i] } );
						}
					else if( slots[i].spellType == x.spellType && !spellService.IsAvalible( x.spellType ) )
						{
							slots[i].SetState( UISpellSlot.eState.UNAVAILABLE );
							slots[i].active.fillAmount = 0f;
							Publish( new StopFxCmd() { owner = slots[i] } );
						}
				}
				return;
			});

			this.OnEvent<GetUIPositionCmd>().Subscribe( x => {
				// Only SPELL queries are answered; other element types leave result as it was for
				// other handlers to fill.
				if( x.elementType == GetUIPositionCmd.eElementType.SPELL )
				{
					x.result = fillImage.transform.position;
				}
				return;
			});

			this.OnEvent<SpellPointsChanged>().Subscribe( changed => {

				this.fillImage.fillAmount = changed.points / SpellService.maxPoints; // 150 points to fill bar
			});

			this.OnEvent<UISpellSlotSetActiveEvent>().Subscribe( setActiveEvent => {

				if( slots.Length > setActiveEvent.index )
				{
					// isActive true means the slot is locked: fill 0 and UNAVAILABLE. False
					// unlocks it with full fill, a state change and the "bonus_ready" sound.
					slots[setActiveEvent.index].active.fillAmount = setActiveEvent.isActive ? 0 : 1;
					// A running slot keeps RUNNING so the lock state cannot cut its countdown
					// display short.
					if( slots[setActiveEvent.index].state != UISpellSlot.eState.RUNNING ) 
					{
						slots[setActiveEvent.index].SetState( setActiveEvent.isActive ? UISpellSlot.eState.UNAVAILABLE : UISpellSlot.eState.AVAILABLE );
						if( !setActiveEvent.isActive )
							SoundManager.GetInstance().PlaySound( "bonus_ready" );
					}
				}
			});

			this.OnEvent<UISpellSlotPositionChange>().Subscribe( change => {

				if( this.slots.Length > change.index )
				{
					// Fraction of the bar at which this spell becomes affordable, passed to
					// AlignMedal as progress.
					float medalPos = change.points / SpellService.maxPoints;
					this.AlignMedal( this.slots[change.index].GetComponent<RectTransform>(), this.fillImage.rectTransform.anchoredPosition, this.fillImage.rectTransform.sizeDelta, medalPos  );
					this.slots[change.index].spellType = change.type;
					// ToArray()[0] throws when no sprite named "<type>_off" or "<type>_on" exists,
					// unlike GetSpellSprite, which returns null.
					this.slots[change.index].inactive.sprite = this.OffSprites.Where( x => x.name == change.type.ToString().ToLower() + "_off" ).ToArray()[0];
					this.slots[change.index].active.sprite = this.OnSprites.Where( x => x.name == change.type.ToString().ToLower() + "_on" ).ToArray()[0];
					this.slots[change.index].active.fillAmount = 0.0f;
				}
				return;
			});

			this.OnEvent<UISpellSloDisableEvent>().Subscribe( disableEvent => {

				slots[disableEvent.index].gameObject.SetActive( disableEvent.isActive );
				return;
			});

			this.OnEvent<UISpellPanelHideEvent>().Subscribe( x => {
				// Hides or shows the whole row by toggling the parent of slot 0.
				this.slots[0].transform.parent.gameObject.SetActive( !x.hide );
				return;
			});

			this.fillImage.fillAmount = 0.0f;
		}

		/// <summary>
		/// Places a medal along the bar by progress. Horizontally, with anchored x 100, width 400
		/// and progress 0.5, x = -(100 - 200) = 100. Vertically, with height 300, anchored y 20 and
		/// progress 0.5, y = 150 + 20 = 170. The other coordinate is kept.
		/// </summary>
		private void AlignMedal( RectTransform medal, Vector2 anchoredPosition, Vector2 sizeDelta, float progress )
		{
			Vector2 position = medal.anchoredPosition;

			if( this.workingMode == eSpellPanelMode.HORIZONTAL )
			{
				position.x = -(anchoredPosition.x - sizeDelta.x * progress);
				medal.anchoredPosition = position;
			}
			else 
			{
				position = medal.anchoredPosition;
				position.y = sizeDelta.y * progress + anchoredPosition.y;
				medal.anchoredPosition = position;
			}
		}

		public void TryClick( int slotIdx )
		{
			// Only requests the start; the slot's RUNNING state is set later by the
			// OnSpellStartedEvent handler.
			this.Publish( new StartSpellCmd() { spellType = this.slots[slotIdx].spellType, index = slotIdx } );
		}

		public void Update()
		{
			if( uFrameKernel.IsKernelLoaded )
			{
				for( int i = 0 ; i < this.slots.Length ; i++ )
				{
					float spellProgress = spellService.GetRunningSpellPercent( this.slots[i].spellType );
					// A negative percent leaves the slot's fill untouched; values up to 0.05 show
					// as empty, e.g. 0.03 gives fill 0.
					if( spellProgress < 0 ) continue;
					if( spellProgress > 0.05f )
						this.slots[i].active.fillAmount = spellProgress;
					else
						this.slots[i].active.fillAmount = 0;
				}
			}
		}
	}
}
