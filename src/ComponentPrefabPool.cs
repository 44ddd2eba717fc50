using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab copies. The first max copies are made inactive under the container when the pool
/// is built; past that, Pop makes more and warns. Pop hands out an active copy, Push takes it back
/// without resetting it.
/// </summary>
public sealed class ComponentPrefabPool<T> where T : Component
{
    public readonly T prefab;
    readonly Transform container;
    readonly int max;
    readonly Stack<T> inactive;
    int count;

    public ComponentPrefabPool(Transform container, T prefab, int max)
    {
        this.container = container;
        this.prefab = prefab;
        this.max = max;
        inactive = new Stack<T>(max);

        for (int i = 0; i < max; i++)
        {
            inactive.Push(Create());
        }
    }

    /// <summary>
    /// Copies keep the prefab's fields, so a prefabPoolToken set on the prefab before the pool is
    /// built is carried by every copy.
    /// </summary>
    T Create()
    {
        T instance = Object.Instantiate(prefab, container);
        instance.gameObject.SetActive(false);
        count++;
        return instance;
    }

    /// <summary>
    /// Keeps the pose the prefab has under its own parent.
    /// </summary>
    public T Pop(Transform parent)
    {
        Transform prefabTransform = prefab.transform;
        return Pop(parent, prefabTransform.localPosition, prefabTransform.localRotation);
    }

    /// <summary>
    /// The scale goes back to the prefab's, since users may scale a copy while it is out.
    /// </summary>
    public T Pop(Transform parent, Vector3 localPosition, Quaternion localRotation)
    {
        T instance;
        if (inactive.Count > 0)
        {
            instance = inactive.Pop();
        }
        else
        {
            PalazzoDebug.Warn($"[ComponentPrefabPool<{typeof(T).Name}>] max count {max} of '{prefab.name}' exceeded. Instantiating copy {count + 1}.");
            instance = Create();
        }

        Transform instanceTransform = instance.transform;
        instanceTransform.SetParent(parent, false);
        instanceTransform.localPosition = localPosition;
        instanceTransform.localRotation = localRotation;
        instanceTransform.localScale = prefab.transform.localScale;
        instance.gameObject.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Deactivates the copy and moves it back under the container, so its old parent is left
    /// without it.
    /// </summary>
    public void Push(T instance)
    {
        instance.gameObject.SetActive(false);
        instance.transform.SetParent(container, false);
        inactive.Push(instance);
    }
}
