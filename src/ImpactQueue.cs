/*
 * A reusable per-frame buffer of struct entries. Subclasses reserve a slot with Allocate and fill
 * it in place, readers iterate Buffer up to Size, and Clear resets the count without freeing
 * memory. Capacity starts at a power of two and doubles until maxCapacity.
 */
using System;

public abstract class ImpactQueue<T> where T : struct
{
    /// <summary>
    /// 1 / ln 2, used to take base-2 logarithms with Math.Log.
    /// </summary>
    const double INV_LOG2 = 1.44269504088896;
    protected T[] buffer;
    readonly int maxCapacity;
    int capacity;
    int size;

    protected ImpactQueue(int capacity, int maxCapacity)
    {
        this.maxCapacity = maxCapacity;
        // Rounds the requested capacity up to a power of two: 100 gives log2 ≈ 6.64, rounded up to
        // 7, so 128 slots.
        IncreaseCapacity(1 << (int)Math.Ceiling(INV_LOG2 * Math.Log(capacity)));
    }

    public int Size => size;

    public T[] Buffer => buffer;

    void IncreaseCapacity(int n)
    {
        Array.Resize(ref buffer, n);
        capacity = n;
    }

    protected int Allocate()
    {
        // When full, the buffer doubles in size. At the maximum, the last slot is overwritten
        // instead.
        if (size == capacity) {
            if (capacity >= maxCapacity) {
                PalazzoDebug.Error($"[{GetType().Name}] max capacity {maxCapacity} reached. Returning last index. Godspeed");
                return size - 1;
            }
            PalazzoDebug.Warn($"[{GetType().Name}] capacity {capacity} exceeded. Doubling buffer size.");
            IncreaseCapacity(capacity << 1);
        }
        // Hands out the next free slot and counts it in Size.
        return size++;
    }

    public void Clear()
    {
        size = 0;
    }
}
