/*
 * Holds an On and an Off sprite and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    public Sprite On;
    public Sprite Off;
}
