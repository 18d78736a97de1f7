// Stand-in for Zenject's injection attributes and IInitializable.
using System;

namespace Zenject
{
    /// <summary>
    /// Fields and properties only here; Zenject also allows it on constructors, methods and
    /// parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
        public string Id { get; }
        public virtual bool Optional => false;

        public InjectAttribute() { }

        public InjectAttribute(string id) => Id = id;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public override bool Optional => true;

        public InjectOptionalAttribute(string id) : base(id) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PostInjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }
}
