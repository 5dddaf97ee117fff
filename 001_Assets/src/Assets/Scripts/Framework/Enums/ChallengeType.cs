/// <summary>
/// Separates challenge entries from achievement entries; values follow declaration order, 0 and 1.
/// </summary>
public enum ChallengeType
{
	Challenge,
	Achievement,
}
