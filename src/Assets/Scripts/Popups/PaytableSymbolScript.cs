/*
 * Holds a paytable row's three symbol images and its text.
 */
using Assets.Config;
using UnityEngine;
using UnityEngine.UI;

public class PaytableSymbolScript : MonoBehaviour
{
    public Image SymbolLeft, SymbolCenter, SymbolRight;
    public Text Text;
}
