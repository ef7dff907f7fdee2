// Stand-in for uFrame's kernel-aware components (uFrame.Kernel): uFrameComponent, the scene root Scene, SceneLoaderEvent.
using System.Collections;
using UniRx;
using UnityEngine;

namespace uFrame.Kernel
{
    public class uFrameComponent : MonoBehaviour
    {
        public ObservableStream<TEvent> OnEvent<TEvent>() { return uFrameKernel.EventAggregator.GetEvent<TEvent>(this); }

        public void Publish(object eventMessage) { uFrameKernel.EventAggregator.Publish(eventMessage); }

        protected virtual IEnumerator Start()
        {
            while (!uFrameKernel.IsKernelLoaded) yield return null;
            uFrameKernel.Container.Inject(this);
            KernelLoaded();
        }

        public virtual void KernelLoaded() { }

        protected virtual void OnDestroy() { }
    }

    public enum SceneState { Loading, Update, Loaded, Unloading, Unloaded }

    public interface IScene
    {
        string Name { get; }
    }

    public class SceneLoaderEvent
    {
        public SceneState State { get; set; }
        public IScene SceneRoot { get; set; }
        public string Name { get; set; }
        public float Progress { get; set; }
    }

    // The scene root component (a level uses the subclass GameScene). Once the kernel is loaded it publishes
    // SceneLoaderEvent Loading, then two frames later (after every waiting uFrameComponent has had its KernelLoaded) Loaded.
    public class Scene : uFrameComponent, IScene
    {
        public SceneState State { get; private set; }
        public bool IsLoaded { get { return State == SceneState.Loaded; } }
        public virtual string Name { get { return gameObject.scene.name; } }

        protected override IEnumerator Start()
        {
            State = SceneState.Loading;
            yield return base.Start();
            Publish(new SceneLoaderEvent { State = SceneState.Loading, SceneRoot = this, Name = Name, Progress = 0f });
            yield return null;
            yield return null;
            State = SceneState.Loaded;
            Publish(new SceneLoaderEvent { State = SceneState.Loaded, SceneRoot = this, Name = Name, Progress = 1f });
        }
    }
}
