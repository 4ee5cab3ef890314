/*
 * Base for events: every virtual hook does nothing here, and only subclasses can set IsActive.
 */
using UnityEngine;

public class Event : MonoBehaviour
{
    public bool IsActive { get; protected set; }

    public virtual void Init()
    {
        return;
    }


    public virtual void Tap()
    {
        return;
    }

    public virtual void Activate()
    {
        return;
    }

    public virtual void Deactivate()
    {
        return;
    }

}
