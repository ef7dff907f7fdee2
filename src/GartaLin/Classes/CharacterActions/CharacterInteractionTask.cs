/*
 * Task in which a character works on its current task's target. The length of the work is the
 * target's interact count, scaled by the character's interaction speed. Progress is reported to
 * the target every frame. Start takes the task from the character, and Update and Stop both depend
 * on it. Stop ends the animation and sound. For slot 0 on a non-building target, Stop also fills a
 * worker's bag with a copy of the produce.
 */
using UnityEngine;
using GartaLin.Services;
namespace GartaLin.Classes.CharacterActions {
	public class CharacterInteractionTask : BrainTask {
	
		float currentInteractCount;
		Task task;
		float timeout;
		float maxTimeout;

		SpellService spellService;

		GartaLin.Components.AudioPoolable loopSound;

		MapEntity.eVirtualSortingLayer defaultVirtualSortingLayer;

		public override bool Update ()
		{
			// Progress is reported before the decrement, so the last value reported is below 1.
			// For example, with count 4 and speed 2, the work ends after 2 seconds.
			task.target.OnTaskProgress(1 - timeout / maxTimeout);
			timeout -= Time.deltaTime * character.GetInteractionSpeed();
			return timeout <= 0;
		}
		public override void Start ()
		{
			base.Start();
			defaultVirtualSortingLayer = character.sortingLayer;
			task = character.GetCurrentTask();
			currentInteractCount = task.target.GetInteractCount();
			timeout = currentInteractCount;	
			maxTimeout = timeout;
			character.GetComponent<Animator>().SetFloat("action_idx", task.target.GetInteractAction());
			character.GetComponent<Animator>().SetBool("action", true);
			character.mover.LookAt(task.target.GetPosition());
			// Only the worker in slot 0 plays the interaction sound. This also keeps any loop to a
			// single instance.
			if (task.slotIndex == 0) {
				var soundKey = task.target.GetInteractSoundKey();
				var soundMode = task.target.GetInteractSoundMode();
				if (!string.IsNullOrEmpty(soundKey)) {
					// A SINGLE sound is given the work duration. A LOOP sound is kept so Stop can
					// end it.
					var sound = SoundManager.GetInstance().PlaySound(task.target.GetPosition(), soundKey, soundMode == eSoundMode.LOOP, soundMode == eSoundMode.SINGLE ? timeout : -1);
					if (soundMode == eSoundMode.LOOP) {
						loopSound = sound;
					}
				}
			}
			spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();
			if (task.target is MineBuilding && (task.target as MineBuilding).isInvisibleInteract) {
				
				// true includes inactive children, so every sprite is hidden while the work lasts.
				var spriteRenderers = character.GetComponentsInChildren<SpriteRenderer>(true);

				foreach(var spriteRenderer in spriteRenderers)
				{
					spriteRenderer.enabled = false;
				}
			}
		}

		public override void SendEvent (string ev)
		{
			base.SendEvent(ev);
			if (task != null) {
				task.target.OnWorkerAnimatorEvent(ev);
			}
		}
		
		public override void Stop ()
		{
			base.Stop();
			character.sortingLayer = defaultVirtualSortingLayer;
			// Only slot 0 collects produce, and buildings yield none. The produce is cloned so the
			// bonus never changes the target's own resources.
			if (task.slotIndex == 0 && !(task.target is BaseBuilding)) {
				var produce = task.target.GetProduce();
				var bag = new Resource[produce.Length];
				for (var i = 0; i < bag.Length; i++) {
					bag[i] = produce[i].Clone();
				}
				if (spellService.IsSpellRunning(GartaLin.Services.eSpellType.BAG_BONUS)) {
					for (var i = 0; i < bag.Length; i++) {
						if (bag[i].Type == Resource.eType.FOOD || bag[i].Type == Resource.eType.GOLD || bag[i].Type == Resource.eType.MATERIALS) {
							// The bonus is added per matching entry. For example, 2 food plus a
							// bonus of 1 gives 3.
							bag[i].Count += ConfigDatabase.instance.GetSection("globalsettings","global").GetInt("spell.bag_bonus.count", 1);
						}
					}
				}
				if (bag != null && bag.Length > 0 && character is WorkerEntity) {
					(character as WorkerEntity).SetCarrying(bag);
				}
			}
			character.GetComponent<Animator>().SetBool("action", false);
			if (loopSound != null) {
				loopSound.Stop();
			}

			if (task.target is MineBuilding && (task.target as MineBuilding).isInvisibleInteract) {
				
				var spriteRenderers = character.GetComponentsInChildren<SpriteRenderer>(true);

				foreach(var spriteRenderer in spriteRenderers)
				{
					spriteRenderer.enabled = true;
				}
			}
		}
	}
}
