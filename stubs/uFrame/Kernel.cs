// Stand-in for uFrame's kernel (uFrame.Kernel): uFrameKernel, the event aggregator, system services and loaders, [Inject].
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using uFrame.IOC;
using UObject = UnityEngine.Object;

namespace uFrame.Kernel
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public string Name { get; set; }
        public InjectAttribute() { }
        public InjectAttribute(string name) { Name = name; }
    }

    // The event bus. Publish delivers synchronously, in subscription order, to every subscriber whose event type is the
    // message's type or one of its bases/interfaces. A subscription made through a component's OnEvent ends when that
    // component is destroyed; the whole bus is dropped with the kernel.
    public class EventAggregator
    {
        sealed class Subscription : IDisposable
        {
            public Type type;
            public Action<object> handler;
            public UObject owner;
            public bool owned, disposed;
            public EventAggregator bus;
            public void Dispose() { if (!disposed) { disposed = true; bus.Changed(); } }
        }

        readonly List<Subscription> subscriptions = new List<Subscription>();
        readonly Dictionary<Type, Subscription[]> byType = new Dictionary<Type, Subscription[]>();
        bool dirty;

        public ObservableStream<TEvent> GetEvent<TEvent>() { return GetEvent<TEvent>(null); }

        public ObservableStream<TEvent> GetEvent<TEvent>(UObject owner)
        {
            return new ObservableStream<TEvent>(onNext =>
            {
                var s = new Subscription { type = typeof(TEvent), handler = o => onNext((TEvent)o), owner = owner, owned = !ReferenceEquals(owner, null), bus = this };
                subscriptions.Add(s);
                Changed();
                return s;
            });
        }

        public void Publish(object message)
        {
            if (message == null) return;
            Type type = message.GetType();
            if (dirty) { subscriptions.RemoveAll(x => x.disposed); byType.Clear(); dirty = false; }
            if (!byType.TryGetValue(type, out var targets))
                byType[type] = targets = subscriptions.Where(x => x.type.IsAssignableFrom(type)).ToArray();
            foreach (var s in targets)
            {
                if (s.disposed) continue;
                if (s.owned && s.owner == null) { s.Dispose(); continue; }
                s.handler(message);
            }
        }

        void Changed() { dirty = true; byType.Clear(); }
    }

    public interface ISystemService
    {
        void Setup();
        void Loaded();
    }

    // A service that is a plain object; a SystemLoader creates and registers it.
    public class SystemService : ISystemService
    {
        public virtual void Setup() { }
        public virtual void Loaded() { }
        public ObservableStream<TEvent> OnEvent<TEvent>() { return uFrameKernel.EventAggregator.GetEvent<TEvent>(); }
        public void Publish(object eventMessage) { uFrameKernel.EventAggregator.Publish(eventMessage); }
    }

    // A service component; it lives on the Kernel object or one of its children.
    public class SystemServiceMonoBehavior : uFrameComponent, ISystemService
    {
        public virtual void Setup() { }
        public virtual void Loaded() { }
    }

    public interface ISystemLoader
    {
        IUFrameContainer Container { get; set; }
        void Load();
    }

    // On the Kernel object or a child: creates the plain SystemServices named in `services` (full or simple type names).
    public class SystemLoader : MonoBehaviour, ISystemLoader
    {
        public string[] services = new string[0];
        public IUFrameContainer Container { get; set; }

        public virtual void Load()
        {
            foreach (string name in services ?? new string[0])
            {
                Type t = FindType(name);
                if (t == null || !typeof(ISystemService).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogError("SystemLoader: no system service type " + name); continue; }
                AddService((ISystemService)Activator.CreateInstance(t, true));
            }
        }

        public void AddService(ISystemService service) { uFrameKernel.Instance.RegisterService(service); }

        static Type FindType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in assemblies) { Type t = a.GetType(name); if (t != null) return t; }
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                Type t = types.FirstOrDefault(x => x.Name == name);
                if (t != null) return t;
            }
            return null;
        }
    }

    // The kernel component, on a scene object named "Kernel". Its Start registers the loaders' services and the
    // SystemServiceMonoBehaviors on it and its active children, fills [Inject] members, runs Setup() then Loaded(),
    // and sets IsKernelLoaded.
    public class uFrameKernel : MonoBehaviour
    {
        static uFrameKernel instance;
        static UFrameContainer container;
        static EventAggregator eventAggregator;
        readonly List<ISystemService> services = new List<ISystemService>();

        public static uFrameKernel Instance { get { return instance; } }
        public static bool IsKernelLoaded { get; private set; }
        public static IUFrameContainer Container { get { return container ?? (container = new UFrameContainer()); } }
        public static EventAggregator EventAggregator { get { return eventAggregator ?? (eventAggregator = new EventAggregator()); } }
        public List<ISystemService> Services { get { return services; } }

        public void Publish(object message) { EventAggregator.Publish(message); }

        public void RegisterService(ISystemService service)
        {
            if (service == null || services.Contains(service)) return;
            services.Add(service);
            ((UFrameContainer)Container).RegisterService(service);
        }

        void Awake()
        {
            if (instance != null && instance != this) DestroyKernel();
            instance = this;
        }

        void Start()
        {
            Container.RegisterInstance<uFrameKernel>(this, null, false);
            Container.RegisterInstance<EventAggregator>(EventAggregator, null, false);
            foreach (var loader in GetComponentsInChildren<ISystemLoader>())
            {
                loader.Container = Container;
                Run(loader.Load, loader);
            }
            foreach (var service in GetComponentsInChildren<SystemServiceMonoBehavior>()) RegisterService(service);
            foreach (var service in services) Container.Inject(service);
            foreach (var service in services.ToArray()) Run(service.Setup, service);
            foreach (var service in services.ToArray()) Run(service.Loaded, service);
            IsKernelLoaded = true;
        }

        // A failing service is logged and the others go on, so one broken service does not stop the whole scene.
        static void Run(Action step, object who)
        {
            try { step(); }
            catch (Exception e) { Debug.LogError("uFrameKernel: " + who.GetType().Name + "." + step.Method.Name + " failed"); Debug.LogException(e); }
        }

        void OnDestroy()
        {
            if (instance == this) ResetState();
        }

        public static void DestroyKernel()
        {
            if (instance != null) Destroy(instance.gameObject);
            ResetState();
        }

        static void ResetState()
        {
            instance = null;
            IsKernelLoaded = false;
            container = null;
            eventAggregator = null;
        }
    }
}
