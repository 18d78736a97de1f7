// Stand-in for Zenject's MonoInstaller and scene context: the context runs the installer's InstallBindings,
// injects every bound instance and every component of the scene (inactive ones too) before the scene wakes,
// runs their [PostInject] methods (bound instances in binding order, then the scene in hierarchy order),
// wakes the scene (Awake, OnEnable) and then calls IInitializable.Initialize on the bound initializables.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void SetContainer(DiContainer container) => Container = container;

        public abstract void InstallBindings();
    }

    public static class SceneContext
    {
        /// <summary>Call between Engine.BeginLoad() and the first frame; it ends the load.</summary>
        public static DiContainer Run(MonoInstaller installer)
        {
            var container = new DiContainer();
            installer.SetContainer(container);
            installer.InstallBindings();

            var targets = new List<object>();
            foreach (var b in container.bindings)
                if (b.instance != null && !(b.instance is DiContainer) && !targets.Contains(b.instance))
                    targets.Add(b.instance);
            foreach (var t in Engine.objects.Where(o => o.transform.parent == null).SelectMany(o => o.transform.SelfAndDescendants()).ToList())
                foreach (var c in t.gameObject.components.OfType<MonoBehaviour>())
                    if (!targets.Contains(c))
                        targets.Add(c);

            foreach (var t in targets)
                container.InjectFields(t);
            foreach (var t in targets)
                DiContainer.PostInject(t);

            Engine.EndLoad();

            foreach (var i in container.ResolveAll(typeof(IInitializable)).Cast<IInitializable>().ToList())
                i.Initialize();
            return container;
        }
    }
}
