using Assets.Model.Entities;
using Assets.Services;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-node state filled in by MachinePicker.Init. IsUnlocked and Price are properties, so they are
/// set at runtime rather than saved with the prefab.
/// </summary>
public class MachineProperties : MonoBehaviour
{
    public Image TypeImage;
    public Image SymbolsImage;
    public Image LockedImage;
    public GameObject UnlockButton;
    public Text PriceText;
    public GameObject MachineButton;

    public bool IsUnlocked { get; set; }
    public int Price { get; set; }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
