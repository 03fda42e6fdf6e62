// Stand-in for Zenject: the [Inject] attribute, the lifecycle interfaces a context runs, and ZenjectException.
using System;

namespace Zenject
{
    /// <summary>Marks a field, property, method or constructor (or a parameter) for injection.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>Initialize runs once the context's scene has woken, before the first Start.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>Tick runs every frame before the Updates while the context lives.</summary>
    public interface ITickable
    {
        void Tick();
    }

    /// <summary>LateTick runs every frame before the LateUpdates while the context lives.</summary>
    public interface ILateTickable
    {
        void LateTick();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }
}
