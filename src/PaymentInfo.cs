using System;

/// <summary>
/// A started payment: its code names the transaction the payment page completes.
/// </summary>
[Serializable]
public class PaymentInfo
{
    public string code;
}
