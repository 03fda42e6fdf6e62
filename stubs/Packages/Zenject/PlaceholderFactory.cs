// Stand-in for Zenject: PlaceholderFactory, whose Create builds the value through the container with the parameter as an extra argument.
using System.Collections.Generic;

namespace Zenject
{
    public class PlaceholderFactory<TParam1, TValue>
    {
        DiContainer container;

        [Inject]
        void Construct(DiContainer container) => this.container = container;

        public virtual TValue Create(TParam1 param)
        {
            if (container == null) throw new ZenjectException($"{GetType().Name} was not built by a container (bind it with BindFactory).");
            return container.Instantiate<TValue>(new List<object> { param });
        }
    }
}
