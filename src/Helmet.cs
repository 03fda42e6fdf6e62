/*
 * Helmet adds no members, so all of its data comes from StoreBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region Data Format
[Serializable]
public class Helmet : StoreBase
{
}
#endregion
