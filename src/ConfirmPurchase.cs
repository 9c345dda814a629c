using UnityEngine;

/// <summary>
/// The shop's confirm screen; the overlay only shows and hides it.
/// </summary>
public class ConfirmPurchase : MonoBehaviour
{
}
