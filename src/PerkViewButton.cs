/*
 * MonoBehaviour whose constructor, Start and Update are all empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkViewButton : MonoBehaviour
{
    public PerkViewButton()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
