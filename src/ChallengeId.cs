/// <summary>
/// The id of a challenge of the game room, as the server numbers them (ChallengeDto.id).
/// </summary>
public enum ChallengeId
{
}
