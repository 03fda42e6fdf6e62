namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of RuntimeData.user.type besides ClientType's: a guest, a type no sign-in sets at present.
    /// </summary>
    public static class AccountType
    {
        public const int Guest = 2;
    }
}
