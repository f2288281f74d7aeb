/*
 * Holds a collectable's pack, index and name, with a running count that Earn raises by the given
 * amount.
 */
using UnityEngine;

public class Collectable
{
    public int TargetPack { get; private set; }
    public int Index { get; private set; }
    public string Name { get; private set; }

    public int Count { get; private set; }

    public void Init(int pack, int index, string name)
    {
        TargetPack = pack;
        Index = index;
        Name = name;
    }

    public void Earn(int amount)
    {
        Count += amount;
    }

    public void Save()
    {
    }
}
