/*
 * How a match was formed: by invitation (0) or by matchmaking (1).
 */
namespace Zenletia.Model { 
public enum MatchType
{
	INVITATION_MATCH = 0,
	MATCH_MAKING = 1,
}
}
