// Stand-in for Zenject's DiContainer: bindings by contract type and id, field injection of [Inject] and
// [InjectOptional] fields (any access, inherited ones too), then [PostInject] methods (base class first, each
// method once, virtual ones through their override).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    public class DiContainer
    {
        internal readonly List<Binding> bindings = new List<Binding>();

        public DiContainer() => Bind<DiContainer>().FromInstance(this);

        public Binder<T> Bind<T>()
        {
            var b = new Binding { contract = typeof(T) };
            bindings.Add(b);
            return new Binder<T>(b);
        }

        public T Resolve<T>(string id = null) => (T)Resolve(typeof(T), id, false, typeof(T).Name);

        internal object Resolve(Type type, string id, bool optional, string site)
        {
            // The first matching binding wins, and a binding never given FromInstance yields null,
            // unlike Zenject, which throws on several matches and otherwise constructs the type.
            var b = bindings.FirstOrDefault(x => x.contract == type && x.id == id);
            if (b == null)
            {
                if (optional) return null;
                throw new ZenjectException("Unable to resolve " + type.Name + (id != null ? " with id '" + id + "'" : "") + " for " + site);
            }
            return b.instance;
        }

        internal IEnumerable<object> ResolveAll(Type type) =>
            bindings.Where(x => x.contract == type).Select(x => x.instance);

        /// <summary>Injects the object's fields and runs its [PostInject] methods.</summary>
        public void Inject(object target)
        {
            InjectFields(target);
            PostInject(target);
        }

        internal void InjectFields(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                // Only fields are injected here; Zenject also fills [Inject] properties and
                // methods.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = f.GetCustomAttribute<InjectAttribute>();
                    if (a == null) continue;
                    f.SetValue(target, Resolve(f.FieldType, a.Id, a.Optional, t.Name + "." + f.Name));
                }
            }
        }

        internal static void PostInject(object target)
        {
            var hierarchy = new List<Type>();
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                hierarchy.Insert(0, t);
            var done = new HashSet<MethodInfo>();
            foreach (var t in hierarchy)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.GetCustomAttribute<PostInjectAttribute>() == null || !done.Add(m.GetBaseDefinition())) continue;
                    try
                    {
                        m.Invoke(target, null);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        throw e.InnerException;
                    }
                }
            }
        }
    }

    internal class Binding
    {
        public Type contract;
        public string id;
        public object instance;
    }

    public class Binder<T>
    {
        readonly Binding binding;

        internal Binder(Binding binding) => this.binding = binding;

        public Binder<T> WithId(string id)
        {
            binding.id = id;
            return this;
        }

        public void FromInstance(T instance) => binding.instance = instance;
    }
}
