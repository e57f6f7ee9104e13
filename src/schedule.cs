using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls Update each frame on every live ScheduleItemBase.
/// </summary>
public class Schedule : MonoBehaviour {

    /// <summary>
    /// Static, so items stay registered across scenes and instances of this component.
    /// </summary>
    static List<ScheduleItemBase> list = new List<ScheduleItemBase>();

	void Start () {
	
	}
	
	void Update () {
        // An item that registers or unregisters during this loop changes the list mid-enumeration,
        // and the foreach throws.
        foreach (ScheduleItemBase item in list)
        {
            item.Update(Time.deltaTime);
        }
	}

    public static void Register(ScheduleItemBase item)
    {
        if (item == null) return;
        list.Add(item);
    }

    public static void UnRegister(ScheduleItemBase item)
    {
        if (item == null) return;
        list.Remove(item);
    }
}


/// <summary>
/// Registers itself on construction. Because the static list keeps a reference, the finalizer does
/// not run while the item is registered.
/// </summary>
public class ScheduleItemBase
{
    public ScheduleItemBase()
    {
        Schedule.Register(this);
    }

    ~ScheduleItemBase()
    {
        Schedule.UnRegister(this);
    }

    virtual public void Update(float dt)
    {

    }
}
