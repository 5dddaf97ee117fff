using UnityEngine;

public enum ParseQueryComparison
{
	Equal,
	NotEqual,
	LessThan,
	LessThanOrEqual,
	GreaterThan,
	GreaterThanOrEqual,
	In,
	NotIn,
	Exists
}

public enum ParseOperationType
{
	Normal,
	User,
	Login
}
