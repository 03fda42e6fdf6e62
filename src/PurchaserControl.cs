/*
 * A concrete Purchaser that adds nothing and keeps all base behaviour.
 */
using UnityEngine;

public class PurchaserControl : Purchaser
{
}
