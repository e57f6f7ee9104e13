using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls Update each frame on every live ScheduleItemBase.
/// </summary>
public class Schedule : MonoBehaviour {

    /// <summary>
    /// Static, so items can register before this component exists; destroying it, as a
    /// scene change does, releases them.
    /// </summary>
    static List<ScheduleItemBase> list = new List<ScheduleItemBase>();

	void Start () {
	
	}
	
	void Update () {
        // A copy is walked, so an item that registers or unregisters during this loop takes effect
        // from the next frame.
        foreach (ScheduleItemBase item in list.ToArray())
        {
            item.Update(Time.deltaTime);
        }
	}

    void OnDestroy()
    {
        list.Clear();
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
