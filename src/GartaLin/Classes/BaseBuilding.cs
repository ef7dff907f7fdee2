/*
 * Building that gains levels through worker tasks. It shows one child object per level and plays a
 * star fade when it levels up. Resource-change and path-change events refresh the upgrade markers.
 * They also send a one-time BUILDING_AVAILABLE event to the state machine. KernelLoaded must run
 * before SetState, because it fills the state array. Each LevelUp clears the cached config and
 * reloads it for the new level, which also recomputes maxLevel and the next level's output.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using uFrame.UnityEngine;
using UniRx;

namespace GartaLin.Classes {

	public class BaseBuilding : ResourceMapEntity {

		public SpriteRenderer levelUpgradeSpriteRenderer;

		
		public int level = 0;
		/// <summary>
		/// Overwritten in LoadConfig from level settings, where the default is 3. This value
		/// applies only until then.
		/// </summary>
		private int maxLevel = 4;

		private Transform[] stateTransforms;

		private Transform upgradeMarkerEnabled;
		private Transform upgradeMarkerDisabled;

		public string buildSound;
		public string upSound;

		/// <summary>
		/// Keyed by child name, so the animation finds stars by name: "star1", "star2" and so on.
		/// </summary>
		Dictionary<string, SpriteRenderer> starsSpriteRenderers = new Dictionary<string, SpriteRenderer>();

		public override void  Awake ()
		{
			base.Awake();
			upgradeMarkerEnabled = transform.Find("upgrade-marker-enabled");
			upgradeMarkerDisabled = transform.Find("upgrade-marker-disabled");
			// Both markers must exist before either is touched. SetIsAvailable uses the same
			// check.
			if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null) {
				upgradeMarkerDisabled.gameObject.SetActive(false);
				upgradeMarkerEnabled.gameObject.SetActive(false);
			}


			this.OnEvent<EventResourcesChanged>()
				.Subscribe(x => {
					CheckIsAvailable();
					SendAvalibleMessage();					
				});

			this.OnEvent<EventPathChanged>()
				.Subscribe(OnPathChanged);

			if(levelUpgradeSpriteRenderer != null)
			{
				Color color = levelUpgradeSpriteRenderer.color;
				color.a = 0;
				levelUpgradeSpriteRenderer.color = color;
				levelUpgradeSpriteRenderer.sortingLayerID = SortingLayer.NameToID("SpriteUI");

				for(int i = 0 ; i < levelUpgradeSpriteRenderer.transform.childCount ; i ++)
				{
					Transform child = levelUpgradeSpriteRenderer.transform.GetChild(i);
					// Dictionary.Add throws if two children share a name.
					starsSpriteRenderers.Add(child.name, child.GetComponent<SpriteRenderer>());
					SpriteRenderer star = child.GetComponent<SpriteRenderer>();
					star.sortingLayerID = SortingLayer.NameToID("SpriteUI");
					// Shifts each star 0.1 along negative z relative to the banner.
					child.localPosition = child.localPosition + Vector3.back * 0.1f;
					Color starColor = starsSpriteRenderers[child.name].color;
					starColor.a = 0;
					starsSpriteRenderers[child.name].color = starColor;
				}
			}
		}

		protected virtual void OnPathChanged (EventPathChanged ev)
		{
			SendAvalibleMessage();
		}

		public override void Update()
		{
			base.Update();
		}

		private bool isEventSended = false;
		private float checkSendDelay = 0f;

		private void SendAvalibleMessage ()
		{
			// Sends at most once, because isEventSended is only ever set here. It also needs the
			// state machine and the kernel to be ready.
			if (isEventSended || fsm == null || !uFrame.Kernel.uFrameKernel.IsKernelLoaded) {
				return;
			}
			if (uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().HasResources(require) && CheckPathForTarget()) {
				fsm.SendEvent("BUILDING_AVAILABLE");
				isEventSended = true;
			}
		}

		public bool CheckPathForTarget()
		{
			// The main building counts as reachable from itself. Any other building asks for a
			// valid, unblocked path from the main building.
			var main = GameObject.FindObjectOfType<MainBuilding>().gameObject;

			if (main == gameObject) {
				return true;
			}

			var request = new PathRequestValidAndUnblocked { from = main, to = gameObject };
			Publish(request);
			// The result is read right after Publish returns. Only a handler that fills it during
			// that call affects the answer.
			return request.result;
		}

		private void CheckIsAvailable()
		{
			SetIsAvailable(uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().HasResources(require));
		}

		public virtual void SetIsAvailable (bool isAvailable)
		{
			if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null) {
				// At maxLevel both markers are hidden, whatever the resources.
				upgradeMarkerEnabled.gameObject.SetActive(isAvailable && level < maxLevel);			
				upgradeMarkerDisabled.gameObject.SetActive(!isAvailable && level < maxLevel);			
			}
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			InitializeStates();
			OnLevelInitialize();
			CheckIsAvailable();	
		}




		/// <summary>
		/// Every direct child counts as a state, ordered by sibling index. Index i is shown for
		/// level i.
		/// </summary>
		public virtual void InitializeStates ()
		{
			stateTransforms = new Transform[transform.childCount];
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i] = transform.GetChild(i);
				stateTransforms[i].gameObject.SetActive(false);
			}
		}

		public virtual void SetState (int idx)
		{
			// An idx with no matching child hides every state.
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i].gameObject.SetActive(i == idx);
			}
		}

		public virtual void OnLevelInitialize ()
		{
			SetState(level);
		}

		public virtual void OnLevelIncrease ()
		{
			SetState(level);
		}

		public virtual void LevelUp ()
		{
			// The sound is chosen from the level before the increment. Level 0 means the first
			// construction; later levels are upgrades.
			if (level == 0) {
				var soundToPlay = string.IsNullOrEmpty(buildSound) ? "build_complete" : buildSound;
				Services.SoundManager.GetInstance().PlaySound(transform.position, soundToPlay);
			} else {
				var soundToPlay = string.IsNullOrEmpty(upSound) ? "build_up" : upSound;
				Services.SoundManager.GetInstance().PlaySound(transform.position, soundToPlay);
			}
			level++;
			OnLevelIncrease();
			// The cached config is cleared before LoadConfig, so it is read again under the new
			// level's key.
			ResetConfig();
			LoadConfig();
			CheckIsAvailable();	
			if(levelUpgradeSpriteRenderer != null && level != 0)
			{
				levelUpgradeSpriteRenderer.gameObject.SetActive(true);
				StartCoroutine(LevelUpgradeAnimation());
			}
		}

		public override string GetConfigKey(int overrideLevel = -1)
		{
			// The key is id, then "__", then a level. For example, id "farm" at level 2 gives
			// "farm__2", and overrideLevel 3 gives "farm__3".
			return id + "__" + (overrideLevel > -1 ? overrideLevel: level);
		}

		public void ResetConfig ()
		{
			_config = null;
		}

		public override void OnTaskStatus (Task.eTaskStatus taskStatus)
		{
			base.OnTaskStatus(taskStatus);
		}

		public override void OnTaskFinished ()
		{
			// Events are published before LevelUp, so they carry the old level. Finishing at level
			// 0 sends BUILDING_COMPLETE and "TASK_FINISHED_0".
			if (level == 0) {
				Publish(new AchievementCounterEvent {
					ev = "BUILDING_COMPLETE"
				});
			} else {
				Publish(new AchievementCounterEvent {
					ev = "BUILDING_UPGRADE"
				});
			}
			Publish(new PushScoreCmd {score = score});
			Publish (new GoalEventCmd{ev = "TASK_FINISHED_"+level.ToString(), data = new object[] {
					guid
				}
			});

			LevelUp();
			CheckInputEnter();

			if (level >= maxLevel) {
				hintType = eHintType.NONE;
			}
		}

		public override void LoadConfig ()
		{
			base.LoadConfig();
			maxLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().maxLevelConfig.GetInt(id, 3);
			// At the top level nothing more is produced. Otherwise willProduce is read from the
			// next level's section, for example "farm__3" while at level 2.
			if (level == maxLevel) {
				willProduce = new Resource[0];
				hintType = eHintType.NONE;
			} else {
				willProduce = ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey(level + 1)).GetResources("produce");
			}
		}

		public override Resource[] GetRequire()
		{
			if (level < maxLevel) {
				return base.GetRequire();
			}
			return new Resource[0];
		}

		public override bool IsWorkAvailable ()
		{
			return level < maxLevel && base.IsWorkAvailable();
		}

		public override void OnInputDown ()
		{
			if (IsWorkAvailable()) {
				base.OnInputDown();
			} else if (!isEnabled && eventOnDisabled) {
				gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
			}
		}

		public override string GetHeader ()
		{
			var header = base.GetHeader();
			string result;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add ("level", level.ToString());
			result = Utils.Template._(header, dictionary);
			if (string.IsNullOrEmpty(result)) {
				return string.Empty;
			}
			// Text after '#' is kept only from level 2 on. For example, "Mill#II" gives "Mill" at
			// level 0 or 1 and "MillII" at level 2.
			if (level == 0 || level == 1) {
				return result.Split('#')[0];
			}
			return result.Replace("#", string.Empty);
		}

		public override string GetDescription ()
		{
			var description = base.GetDescription();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add ("level", level.ToString());
			return Utils.Template._(description, dictionary);
		}

		IEnumerator LevelUpgradeAnimation()
		{
			Publish(new PlayFXCmd(){position = levelUpgradeSpriteRenderer.transform.position, fxName = "fx-build-up"});
			Color color = levelUpgradeSpriteRenderer.color;
			float sumTime = 0;
			while(sumTime <= 1)
			{
				// Time advances at double speed, so each fade lasts about half a second. A
				// one-second hold sits between the two fades.
				sumTime += Time.deltaTime * 2f;
                color.a = Mathf.Clamp01(sumTime);
                levelUpgradeSpriteRenderer.color = color;

				// Only stars 1 through the current level fade, so level 3 lights star1, star2 and
				// star3.
				for(int i=1; i<= level; i++)
				{
					string star = "star" + i;
					if(starsSpriteRenderers.ContainsKey(star)) 
					{
						Color starColor = starsSpriteRenderers[star].color;
						starColor.a = sumTime;
						starsSpriteRenderers[star].color = starColor;
					}
				}

				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForSeconds(1);
			sumTime =0;

			while(sumTime <= 1)
			{
				sumTime += Time.deltaTime * 2f;
                color.a = Mathf.Clamp01(1 - sumTime);
                levelUpgradeSpriteRenderer.color = color;

				for(int i=1; i<= level; i++)
				{
					string star = "star" + i;
					if(starsSpriteRenderers.ContainsKey(star)) 
					{
						Color starColor = starsSpriteRenderers[star].color;
						starColor.a = 1 - sumTime;
						starsSpriteRenderers[star].color = starColor;
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}
	}
}
