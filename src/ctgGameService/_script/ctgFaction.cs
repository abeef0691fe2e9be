// The five races; the value is the team index in a race scenario (ctgGameType.teamNameList), None is no team.
public class ctgFaction {
	public enum Faction { None = -1, Human = 0, Zurna = 1, Davul = 2, Santoor = 3, Udu = 4 }
}
