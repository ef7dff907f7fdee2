// Stand-in for uFrame's IOC container (uFrame.IOC): instances registered by type and name, Resolve, and [Inject] member filling.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using uFrame.Kernel;

namespace uFrame.IOC
{
    public interface IUFrameContainer
    {
        TBase Resolve<TBase>(string identifier = null, bool requireInstance = false, params object[] constructorArgs) where TBase : class;
        object Resolve(Type baseType, string identifier = null, bool requireInstance = false, params object[] constructorArgs);
        void RegisterInstance<TBase>(TBase instance, string name = null, bool injectNow = true) where TBase : class;
        void RegisterInstance(Type baseType, object instance, string name = null, bool injectNow = true);
        void Inject(object obj);
    }

    public class UFrameContainer : IUFrameContainer
    {
        readonly Dictionary<(Type, string), object> instances = new Dictionary<(Type, string), object>();
        static readonly Dictionary<Type, MemberInfo[]> injectMembers = new Dictionary<Type, MemberInfo[]>();

        public TBase Resolve<TBase>(string identifier = null, bool requireInstance = false, params object[] constructorArgs) where TBase : class
        {
            return (TBase)Resolve(typeof(TBase), identifier, requireInstance, constructorArgs);
        }

        /// <summary>
        /// requireInstance and constructorArgs are ignored, so this stub only returns registered
        /// instances and never builds one; uFrame's container can build an object from a registered
        /// type mapping when no instance is found and requireInstance is false.
        /// </summary>
        public object Resolve(Type baseType, string identifier = null, bool requireInstance = false, params object[] constructorArgs)
        {
            if (instances.TryGetValue((baseType, identifier), out var found)) return found;
            if (identifier == null)
                foreach (var pair in instances)
                    if (pair.Key.Item1 == baseType) return pair.Value;
            return null;
        }

        public void RegisterInstance<TBase>(TBase instance, string name = null, bool injectNow = true) where TBase : class
        {
            RegisterInstance(typeof(TBase), instance, name, injectNow);
        }

        public void RegisterInstance(Type baseType, object instance, string name = null, bool injectNow = true)
        {
            instances[(baseType, name)] = instance;
            if (injectNow) Inject(instance);
        }

        // Registers under the concrete type (replacing) and under the game's own base classes and interfaces (first one wins).
        public void RegisterService(object service)
        {
            Type concrete = service.GetType();
            instances[(concrete, null)] = service;
            Assembly stubs = typeof(UFrameContainer).Assembly, core = typeof(object).Assembly;
            for (Type t = concrete.BaseType; t != null && t.Assembly != stubs && t.Assembly != core; t = t.BaseType)
                if (!instances.ContainsKey((t, null))) instances[(t, null)] = service;
            foreach (Type i in concrete.GetInterfaces())
                if (i.Assembly != stubs && i.Assembly != core && !instances.ContainsKey((i, null))) instances[(i, null)] = service;
        }

        public void Inject(object obj)
        {
            if (obj == null) return;
            foreach (var m in InjectMembers(obj.GetType()))
            {
                string name = m.GetCustomAttribute<InjectAttribute>().Name;
                if (m is FieldInfo f) { object v = Resolve(f.FieldType, name); if (v != null) f.SetValue(obj, v); }
                else if (m is PropertyInfo p) { object v = Resolve(p.PropertyType, name); if (v != null) p.SetValue(obj, v); }
            }
        }

        static MemberInfo[] InjectMembers(Type type)
        {
            if (injectMembers.TryGetValue(type, out var members)) return members;
            var list = new List<MemberInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                list.AddRange(t.GetProperties(flags).Where(p => p.CanWrite && p.IsDefined(typeof(InjectAttribute), true)));
            }
            return injectMembers[type] = list.ToArray();
        }
    }
}
