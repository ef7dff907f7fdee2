/*
 * Tracks one task's status for an ITaskTarget. Each state method sets status and, only when
 * slotIndex is 0, reports it through OnTaskStatus, so tasks in other slots change state without
 * notifying the target. The constructor picks the first state: PENDING by default, ORDERED when
 * isPending is false. Complete also publishes EventTaskCompleted through the uFrame kernel.
 */
using uFrame.Kernel;
using uFrame.Kernel.Interfaces;

namespace GartaLin
{
	public class Task {

		public enum eTaskStatus {
			ORDERED,
			PENDING,
			PREPARING,
			WAITING_OTHERS,
			RUNNING,
			FINISHED,
			CANCELLED,
			WAITING,
			NONE
		}

		public eTaskStatus status;
		public ITaskTarget target;

		public int slotIndex;

		public Resource[] lockedResources;

		/// <summary>
		/// With slotIndex 0 the constructor's first state call invokes OnTaskStatus, so target must
		/// already be non-null then; lockedResources may stay null.
		/// </summary>
		public Task(ITaskTarget target, int slotIndex = 0, Resource[] lockedResources = null, bool isPending = true){
			this.lockedResources = lockedResources;
			this.target = target;
			this.slotIndex = slotIndex;
			if (isPending) {
				Pending ();
			} else {
				Ordered ();
			}
		}

		public void Pending(){
			this.status = eTaskStatus.PENDING;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

		public void Ordered(){
			this.status = eTaskStatus.ORDERED;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

		public void Running(){
			this.status = eTaskStatus.RUNNING;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

		public void Complete(){
			this.status = eTaskStatus.FINISHED;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
			// Runs whatever the slotIndex, so listeners hear of every completed task, including
			// those whose status the target never saw.
			uFrameKernel.Instance.Publish (new EventTaskCompleted () {target = target});
		}

		public void Preparing(){
			this.status = eTaskStatus.PREPARING;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

		public void Cancelled(){
			this.status = eTaskStatus.CANCELLED;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

		public void WaitingOthers(){
			this.status = eTaskStatus.WAITING_OTHERS;
			if (slotIndex == 0) {
				this.target.OnTaskStatus (this.status);
			}
		}

	}
}
