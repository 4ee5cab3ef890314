/*
 * A component with empty Start and Update, so attaching it adds no behavior.
 */
using UnityEngine;

public class LakeChangeTransition : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
