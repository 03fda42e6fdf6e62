/*
 * Keeps reusable objects on a stack that the instantiator prefills with size instances. A
 * caller-supplied resetter runs on every object that leaves through Pop or comes back through
 * Push. When the stack is empty, Pop builds a fresh object, so the pool never runs dry and can
 * grow past its initial size. InstancePool fixes the resetter to Init on Pop and Dispose on Push
 * for IReservedInstance types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CustomResetInstancePool<T> where T : class
{
    public delegate T Instantiator();

    public delegate void Destructor(T instance);

    /// <summary>
    /// Returns the object to hand out or store, so it may return a different instance than the one
    /// it received.
    /// </summary>
    public delegate T Resetter(T instance);

    protected readonly Stack<T> m_stack;
    protected readonly Instantiator m_instantiator;

    /// <summary>
    /// A negative size makes the Stack constructor throw; zero gives an empty pool that creates
    /// objects on demand.
    /// </summary>
    public CustomResetInstancePool(Instantiator instantiator, int size)
    {
        m_stack = new Stack<T>(size);
        m_instantiator = instantiator;

        for (int i = 0; i < size; i++)
        {
            m_stack.Push(instantiator());
        }
    }

    /// <summary>
    /// Only objects currently in the stack reach the destructor; popped objects are not tracked. A
    /// null destructor just empties the pool.
    /// </summary>
    public void Destroy(CustomResetInstancePool<T>.Destructor destructor = null)
    {
        foreach (T item in m_stack)
        {
            if (destructor != null)
            {
                destructor(item);
            }
        }

        m_stack.Clear();
    }

    public T Pop(CustomResetInstancePool<T>.Resetter resetter)
    {
        T instance = default(T);

        if (m_stack.Any())
        {
            instance = m_stack.Pop();
        }
        else
        {
            instance = m_instantiator();
        }


        return resetter(instance);
    }

    public void Push(T instance, CustomResetInstancePool<T>.Resetter resetter)
    {
        m_stack.Push(resetter(instance));
    }
}

public class InstancePool<T> : CustomResetInstancePool<T> where T : class, IReservedInstance
{
    private Func<T, bool, T> m_resetter = (T instance, bool isInit) =>
    {
        if (isInit)
        {
            instance.Init();
        }
        else
        {
            instance.Dispose();
        }

        return instance;
    };

    public InstancePool(CustomResetInstancePool<T>.Instantiator instantiator, int size) : base(instantiator, size)
    {
    }

    public T Pop() => Pop((T reservedInstance) => { return m_resetter(reservedInstance, true); });

    public void Push(T instance) => Push(instance, (T reservedInstance) => { return m_resetter(reservedInstance, false); });
}
