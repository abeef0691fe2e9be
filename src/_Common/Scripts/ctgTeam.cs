/*
 * Holds one team's crew seats, ship, score and login data, and stores every team in a single room
 * property named "teamList" as text. Each team serializes to "|" followed by 23 colon-separated
 * fields, and the list is those strings joined end to end. Parsing splits on "|" and then on ":"
 * by position, so the field order in ToString and ProcessString must stay aligned. Static helpers
 * read the room property, rebuild ctgTeam objects, change one, and write the whole list back
 * through Save or Delete, while RemovePlayer and ReplacePlayer edit the raw text directly.
 * Passwords are kept only as a hex digest salted with the team name.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class ctgTeam 
{
    /// <summary>
    /// Declaration order differs from the serialized order: deviceid is field 21. ToString and
    /// ProcessString alone define the positions.
    /// </summary>
    public string deviceid = string.Empty;
    public string teamName = string.Empty;
    public string captain = string.Empty;
    public string helm = string.Empty;
    public string tactical = string.Empty;
    public string engineering = string.Empty;
    public string science = string.Empty;
    public string shipType = string.Empty;
    public string hashedPassword = string.Empty;
    public int aiKills = 0;
    public int playerKills = 0;
    public int deaths = 0;
    public int points = 0;
    public string shipStatus = string.Empty;
	/// <summary>
	/// finalScore is neither written by ToString nor read by ProcessString, so it does not survive
	/// a round trip through the team list.
	/// </summary>
	public int finalScore = 0;
    /// <summary>
    /// A faction that is parsed from text but is not a number becomes 0 through CheckInt, not this
    /// -1.
    /// </summary>
    public int faction = -1;
    public bool pvp = true;
    public string viewscreen = string.Empty;
    public string backviewscreen = string.Empty;
    public string extraSeat1 = string.Empty;
    public string extraSeat2 = string.Empty;
    public string extraSeat3 = string.Empty;
    public string currentMissionInfo = string.Empty;
	/// <summary>
	/// Holds one character per locked console (c, h, t, e, s, v, b, 1, 2, 3), as written by
	/// LockConsole and tested by IsConsoleLocked.
	/// </summary>
	public string consoleLock = string.Empty; 

    public ctgTeam()
    {
        Init();
    }
    public ctgTeam(string s)
    {
        ProcessString(s);
    }
    /// <summary>
    /// teamName is assigned before the hash is computed because PasswordToHash salts with teamName;
    /// moving that assignment below the hashing would give a digest that CheckPassword never
    /// reproduces. The seat fields other than captain keep their empty initial values.
    /// </summary>
    public ctgTeam(string deviceid, string teamName, string captain, string shipType, string password, bool pvp, int faction, string hashedPassword, string shipStatus, string currentMissionInfo)
    {
        this.deviceid = deviceid;
        this.teamName = teamName;
        this.captain = captain;
        this.shipType = shipType;
        this.pvp = pvp;
        this.faction = faction;
        this.shipStatus = shipStatus;
        this.currentMissionInfo = currentMissionInfo;
        this.hashedPassword = hashedPassword;

        // A supplied hashedPassword wins over a plaintext one, so an existing digest can be passed
        // through unchanged; the plaintext is hashed only when it is non-empty and no digest was
        // given.
        if(password != string.Empty && hashedPassword == string.Empty)
        {
            this.hashedPassword = PasswordToHash(password);
        }
    }
    /// <summary>
    /// Resets the serialized fields so that fields missing from a parsed string fall back to these
    /// values.
    /// </summary>
    private void Init()
    {
        deviceid = string.Empty;
        teamName = string.Empty;
        captain = string.Empty;
        helm = string.Empty;
        tactical = string.Empty;
        engineering = string.Empty;
        science = string.Empty;
        hashedPassword = string.Empty;
        aiKills = 0;
        playerKills = 0;
        deaths = 0;
        points = 0;
        shipStatus = string.Empty;
        faction = -1;
        pvp = false;
        viewscreen = string.Empty;
        backviewscreen = string.Empty;
        extraSeat1 = string.Empty;
        extraSeat2 = string.Empty;
        extraSeat3 = string.Empty;
        currentMissionInfo = string.Empty;
		consoleLock = string.Empty;

    }
    /// <summary>
    /// Expects one team entry without its leading "|", as FindTeam and FromTeamList supply after
    /// splitting. Trailing fields that are absent keep the Init defaults: "Red:alice" yields
    /// captain alice, zero scores and empty seats, and anything past field 22 is ignored.
    /// </summary>
    private void ProcessString(string s)
    {
        Init();

        // Empty entries are kept, so a vacant seat written as "::" still occupies its position and
        // later fields do not shift.
        string[] split = s.Split(':');

        if(split.Length > 0)
        {
            teamName = split[0];
        }
        if (split.Length > 1)
        {
            captain = split[1];
        }
        if (split.Length > 2)
        {
            helm = split[2];
        }
        if (split.Length > 3)
        {
            tactical = split[3];
        }
        if (split.Length > 4)
        {
            engineering = split[4];
        }
        if (split.Length > 5)
        {
            science = split[5];
        }
        if (split.Length > 6)
        {
            shipType = split[6];
        }
        if (split.Length > 7)
        {
            hashedPassword = split[7];
        }
        if (split.Length > 8)
        {
            // Non-numeric or overflowing text becomes 0 here rather than throwing.
            aiKills = CheckInt(split[8]);
        }
        if (split.Length > 9)
        {
            playerKills = CheckInt(split[9]);
        }
        if (split.Length > 10)
        {
            deaths = CheckInt(split[10]);
        }
        if (split.Length > 11)
        {
            points = CheckInt(split[11]);
        }
        if (split.Length > 12)
        {
            shipStatus = split[12];
        }
        if (split.Length > 13)
        {
            faction = CheckInt(split[13]);
        }
        if (split.Length > 14)
        {
            pvp = CheckBool(split[14]);
        }
        if (split.Length > 15)
        {
            viewscreen = split[15];
        }
        if (split.Length > 16)
        {
            backviewscreen = split[16];
        }
        if (split.Length > 17)
        {
            extraSeat1 = split[17];
        }
        if (split.Length > 18)
        {
            extraSeat2 = split[18];
        }
        if (split.Length > 19)
        {
            extraSeat3 = split[19];
        }
        if (split.Length > 20)
        {
            currentMissionInfo = split[20];
        }
        if (split.Length > 21)
        {
            deviceid = split[21];
        }
        if (split.Length > 22)
        {
            consoleLock = split[22];
        }
    }
    /// <summary>
    /// The leading "|" makes each entry self-delimiting when Save and Delete concatenate them.
    /// bool.ToString writes "True"/"False", which CheckBool reads back case-insensitively. A new
    /// team begins like "|Red:alice::::::…" with empty seats between the colons.
    /// </summary>
    public override string ToString()
    {
        return "|" +
            teamName + ":" +
            captain + ":" +
            helm + ":" +
            tactical + ":" +
            engineering + ":" +
            science + ":" +
            shipType + ":" +
            hashedPassword + ":" +
            aiKills.ToString() + ":" +
            playerKills.ToString() + ":" +
            deaths.ToString() + ":" +
            points.ToString() + ":" +
            shipStatus.ToString() + ":" +
            faction.ToString() + ":" +
            pvp.ToString() + ":" +
            viewscreen.ToString() + ":" +
            backviewscreen.ToString() + ":" +
            extraSeat1 + ":" +
            extraSeat2 + ":" +
            extraSeat3 + ":" +
            currentMissionInfo + ":" +
            deviceid + ":" +
            consoleLock;
    }

	/// <summary>
	/// Reduces consoleName to one lowercase character: "Helm" gives "h" and "extraSeat2" gives "2".
	/// It removes that character before appending it, so each lock appears once. The team is read
	/// fresh from the room property and the whole list is written back by Save.
	/// </summary>
	public static void LockConsole(ctgNetworkProperties ctgNet, string teamName, string consoleName)
	{ // expects strings like "helm", "extraSeat1"
		// Returns early on an empty name, because Substring(0,1) would throw on an empty string.
		if(consoleName.Length < 1)
		{
			return;
		}

		// get the team
		ctgTeam ct = FindTeam(ctgNet, teamName);
		
		// strip "extraseat" so extra seats lock by their digit and don't conflict with engineering's e
		string lockChar = consoleName.ToLower().Replace("extraseat", string.Empty).Substring(0,1);

		// remove from consolelock in case it is already there... we only want it once
		ct.consoleLock = ct.consoleLock.Replace(lockChar,string.Empty);

		// add to the console lock list
		ct.consoleLock += lockChar;

		// save the team
		ct.Save(ctgNet);
	}

	/// <summary>
	/// Uses the same character mapping as LockConsole and removes every occurrence of that
	/// character. The team is saved even when the console was not locked.
	/// </summary>
	public static void UnlockConsole(ctgNetworkProperties ctgNet, string teamName, string consoleName)
	{	// expects strings like "helm", "extraSeat1"
		if(consoleName.Length < 1)
		{
			return;
		}
		
		// get the team
		ctgTeam ct = FindTeam(ctgNet, teamName);
		
		// strip "extraseat" so extra seats lock by their digit and don't conflict with engineering's e
		string lockChar = consoleName.ToLower().Replace("extraseat", string.Empty).Substring(0,1);
		
		// remove from consolelock list
		ct.consoleLock = ct.consoleLock.Replace(lockChar,string.Empty);
		
		// save the team
		ct.Save(ctgNet);		
	}

    // find a team in the team list
    public static ctgTeam FindTeam(ctgNetworkProperties ctgNet, string teamName)
    {
        // get each team from the teamlist
        string roomTeamList = ctgNet.GetRoomProperty("teamList");
        return FindTeam(roomTeamList, teamName);
    }
    /// <summary>
    /// Returns a freshly parsed copy of the first entry whose name matches case-insensitively, or
    /// null for an empty list or no match. Changes to the copy reach the room only through Save.
    /// </summary>
    public static ctgTeam FindTeam(string teamList, string teamName)
    {
        if (teamList == string.Empty)
        {
            return null;
        }

        // split teamlist into individual teams
        string[] arrList = teamList.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        // RemoveEmptyEntries drops the empty piece before the leading "|", so "|A:…|B:…" gives two
        // entries and a list of just "|" gives none.
        if (arrList.Length == 0)
        {
            return null;
        }


        // search for specific team
        for(int i = 0; i < arrList.Length; i++)
        {
            ctgTeam t = new ctgTeam(arrList[i]);
            if(t.teamName.ToLower() == teamName.ToLower())
            {
                return t;
            }
        }

        return null;

    }

    /// <summary>
    /// Counts the non-empty "|"-separated entries, for example "|Red:…|Blue:…" gives 2.
    /// </summary>
    public static int Count(string teamList)
    {
        if(teamList == string.Empty)
        {
            return 0;
        }

        // split the team list into teams, return the count
        string[] arrList = teamList.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        if(arrList == null)
        {
            return 0;
        }
        else
        {
            return arrList.Length;
        }
    }

    // need to replace players when a player crosses a zone
    public static string ReplacePlayer(string teamList, string originalPlayer, string newPlayer)
    {
        // Blanks newPlayer's current seats first so the name is not left in two places, then
        // writes it into each seat held by originalPlayer. For "|Red:alice:bob:…" with alice
        // replaced by bob, the first step gives "|Red:alice::…" and the second gives
        // "|Red:bob::…".
        return RemovePlayer(teamList, newPlayer).Replace(":" + originalPlayer + ":", ":" + newPlayer + ":");
    }

    // remove a player from the room team list
    public static void RemovePlayer(ctgNetworkProperties ctgNetProp, string playerName)
    {
        // get each team from the teamlist
        string roomTeamList = ctgNetProp.GetRoomProperty("teamList");

        // Skips writing the room property when the name does not appear in the list.
        if(! roomTeamList.Contains(":" + playerName + ":"))
        {
            return;
        }

        roomTeamList = RemovePlayer(roomTeamList, playerName);
        ctgNetProp.SetRoomProperty("teamList", roomTeamList);
    }
    /// <summary>
    /// Replaces each ":name:" with "::", which empties the seat but keeps all 23 fields in place.
    /// Matching is case-sensitive and applies to whatever field holds that exact text.
    /// </summary>
    public static string RemovePlayer(string teamList, string playerName)
    {
        return teamList.Replace(":" + playerName + ":", "::");
    }

    public static ctgTeam[] FromTeamList(ctgNetworkProperties ctgNetProp)
    {
       // get each team from the teamlist
        string roomTeamList = ctgNetProp.GetRoomProperty("teamList");
        return FromTeamList(roomTeamList);
    }
    /// <summary>
    /// Returns null rather than an empty array when there are no entries, so callers such as Save
    /// must test for null.
    /// </summary>
    public static ctgTeam[] FromTeamList(string teamList)
    {

        if (teamList == string.Empty)
        {
            return null;
        }

        // split teamlist into individual teams
        string[] arrList = teamList.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        if (arrList.Length == 0)
        {
            return null;
        }

        ctgTeam[] teamArr = new ctgTeam[arrList.Length];
        for (int i = 0; i < arrList.Length; i++)
        {

            teamArr[i] = new ctgTeam(arrList[i]);
        }

        return teamArr;

    }
    /// <summary>
    /// Hashes the candidate with this team's current name and compares the hex strings exactly. The
    /// two checks only log and still compare. A digest is always 32 characters, so a null or blank
    /// stored hash never matches. Renaming a team changes the salt, so earlier digests stop
    /// matching.
    /// </summary>
    public bool CheckPassword(string password)
    {
        if (hashedPassword == null)
        {
            ctgServer.Logger.Log(GetType().ToString(), "hashedPassword is null");
        }

        if (hashedPassword == string.Empty)
        {
            ctgServer.Logger.Log(GetType().ToString(), "hashedPassword is blank");
        }

        if (PasswordToHash(password) == hashedPassword)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    // returns a hash of a new password
    private string PasswordToHash(string NewPassword)
    {
        // A null password is hashed as the empty string, so the salted text becomes just the team
        // name and a comma.
        if (NewPassword == null)
        {
            NewPassword = string.Empty;
        }

        // salt with the teamname, this means that when an admin views a team list they cannot just copy the hashed password and use it
        string s = teamName + "," + NewPassword;

        // convert the string to a byte array
        byte[] newpass = Encoding.UTF8.GetBytes(s);

        // encrypt the byte array
        byte[] crypt = null;
        // MD5 yields 16 bytes, which become the 32 hex characters stored in hashedPassword.
        MD5CryptoServiceProvider crypto = new MD5CryptoServiceProvider();

        if (crypto == null)
        {
            ctgServer.Logger.Log(GetType().ToString(), "Crypto is null");
        }

        crypt = crypto.ComputeHash(newpass);

        // convert the encrypted byte array back to a string
        string helper = string.Empty;
        // Each byte becomes two lowercase hex digits, for example 10 gives "0a" and 255 gives
        // "ff". The zero padding keeps the length fixed, which the exact string comparison in
        // CheckPassword depends on.
        for (int i = 0; crypt != null && i < crypt.Length; i++)
        {
            helper += string.Format("{0:x2}", crypt[i]);
        }

        return helper;
    }

    /// <summary>
    /// Rebuilds the list from parsed entries, dropping each entry whose name equals this team's
    /// name exactly, with case counted. The list is then written back and becomes an empty string
    /// when this team was the only entry. Entries are re-serialized through ToString, not copied as
    /// raw text.
    /// </summary>
    public void Delete(ctgNetworkProperties ctgNetProp)
    {
        ctgServer.Logger.Log(GetType().ToString(), "Deleting Team: " + teamName);

        // get each team from the teamlist
        string roomTeamList = ctgNetProp.GetRoomProperty("teamList");
        ctgTeam[] teamArr = FromTeamList(roomTeamList);
        string newTeamList = string.Empty;

        // compile teamlist without team to be deleted
        foreach (ctgTeam team in teamArr)
        {
            if (team.teamName != this.teamName)
            {
                newTeamList += team.ToString();
            }
        }

        // set the new team list
        ctgNetProp.SetRoomProperty("teamList", newTeamList);
    }
    /// <summary>
    /// Inserts or updates this team's entry: it replaces it in place when the name already exists
    /// and appends it otherwise. The whole list is written back in one property set.
    /// </summary>
    public void Save(ctgNetworkProperties ctgNetProp)
    {
        // get each team from the teamlist
        string roomTeamList = ctgNetProp.GetRoomProperty("teamList");
        ctgTeam[] teamArr = FromTeamList(roomTeamList);

        // An empty team list makes this team the whole list.
        if (teamArr == null)
        {
            ctgNetProp.SetRoomProperty("teamList", this.ToString());
        }
        else
        {

            // compile teamlist with team to be saved
            string newTeamList = string.Empty;

            bool exists = false;
            foreach (ctgTeam team in teamArr)
            {
                // Every entry whose name matches exactly is replaced, and the replacements keep
                // their position in the list.
                if (team.teamName == this.teamName)
                {
                    newTeamList += this.ToString();
                    exists = true;
                }
                else
                {
                    newTeamList += team.ToString();
                }
            }
            // A team not found by exact name is appended at the end, so a name that differs only
            // in case becomes a separate entry.
            if (!exists)
            {
                newTeamList += this.ToString();
            }
            // set the new team list
            ctgNetProp.SetRoomProperty("teamList", newTeamList);
        }
    }
    /// <summary>
    /// Judges emptiness from this object's seat fields, not from the stored entry, so the result
    /// reflects the room only when this copy was read after the latest seat changes.
    /// </summary>
    public void DeleteIfEmpty(ctgNetworkProperties ctgNetProp)
    {
        if (!EmptyTeam())
        {
            return;
        }

        Delete(ctgNetProp);
    }
    /// <summary>
    /// True only when all ten seats are empty; the team name, ship, scores and password are not
    /// considered.
    /// </summary>
    public bool EmptyTeam()
    {
        if (
            this.captain == string.Empty &&
            this.helm == string.Empty &&
            this.tactical == string.Empty &&
            this.engineering == string.Empty &&
            this.science == string.Empty &&
            this.viewscreen == string.Empty &&
            this.backviewscreen == string.Empty &&
            this.extraSeat1 == string.Empty &&
            this.extraSeat2 == string.Empty &&
            this.extraSeat3 == string.Empty)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool HasPlayer(string playerName)
    {
        // Without this check an empty name would match any vacant seat and report the player as
        // present.
        if(playerName == string.Empty)
        {
            return false;
        }

        // The comparison ignores case across all ten seats, so "Alice" matches a seat holding
        // "alice".
        string lowerName = playerName.ToLower();

        if (this.captain.ToLower() == lowerName)
        {
            return true;
        }
        if (this.helm.ToLower() == lowerName)
        {
            return true;
        }
        if (this.tactical.ToLower() == lowerName)
        {
            return true;
        }
        if (this.engineering.ToLower() == lowerName)
        {
            return true;
        }
        if (this.science.ToLower() == lowerName)
        {
            return true;
        }
        if (this.viewscreen.ToLower() == lowerName)
        {
            return true;
        }
        if (this.backviewscreen.ToLower() == lowerName)
        {
            return true;
        }
        if (this.extraSeat1.ToLower() == lowerName)
        {
            return true;
        }
        if (this.extraSeat2.ToLower() == lowerName)
        {
            return true;
        }
        if (this.extraSeat3.ToLower() == lowerName)
        {
            return true;
        }
        
        return false;

    }

	/// <summary>
	/// Maps each console name, ignoring case, to the same character that LockConsole stores; for
	/// example "ExtraSeat3" counts as locked when consoleLock contains "3". Unknown console names
	/// return false.
	/// </summary>
	public bool IsConsoleLocked(string consoleName)
	{
		string searchString = consoleName.ToLower();
		if(searchString == "captain" && this.consoleLock.Contains("c"))
		{
			return true;
		}
		if(searchString == "helm" && this.consoleLock.Contains("h"))
		{
			return true;
		}
		if(searchString == "tactical" && this.consoleLock.Contains("t"))
		{
			return true;
		}
		if(searchString == "engineering" && this.consoleLock.Contains("e"))
		{
			return true;
		}
		if(searchString == "science" && this.consoleLock.Contains("s"))
		{
			return true;
		}
		if(searchString == "viewscreen" && this.consoleLock.Contains("v"))
		{
			return true;
		}
		if(searchString == "backviewscreen" && this.consoleLock.Contains("b"))
		{
			return true;
		}
		if(searchString == "extraseat1" && this.consoleLock.Contains("1"))
		{
			return true;
		}
		if(searchString == "extraseat2" && this.consoleLock.Contains("2"))
		{
			return true;
		}
		if(searchString == "extraseat3" && this.consoleLock.Contains("3"))
		{
			return true;
		}
		return false;
	}
    /// <summary>
    /// A seat counts as taken when it holds any non-empty name; locks are not considered, and
    /// unknown console names return false.
    /// </summary>
    public bool IsConsoleTaken(string consoleName)
    {
        string searchString = consoleName.ToLower();
        if (searchString == "captain" && this.captain != string.Empty)
        {
            return true;
        }
        if (searchString == "helm" && this.helm != string.Empty)
        {
            return true;
        }
        if (searchString == "tactical" && this.tactical != string.Empty)
        {
            return true;
        }
        if (searchString == "engineering" && this.engineering != string.Empty)
        {
            return true;
        }
        if (searchString == "science" && this.science != string.Empty)
        {
            return true;
        }
        if (searchString == "viewscreen" && this.viewscreen != string.Empty)
        {
            return true;
        }
        if (searchString == "backviewscreen" && this.backviewscreen != string.Empty)
        {
            return true;
        }
        if (searchString == "extraseat1" && this.extraSeat1 != string.Empty)
        {
            return true;
        }
        if (searchString == "extraseat2" && this.extraSeat2 != string.Empty)
        {
            return true;
        }
        if (searchString == "extraseat3" && this.extraSeat3 != string.Empty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the occupant's name, or an empty string both for a vacant seat and for an unknown
    /// console name.
    /// </summary>
    public string AtConsole(string consoleName)
    {
        string searchString = consoleName.ToLower();
        if (searchString == "captain")
        {
            return this.captain;
        }
        if (searchString == "helm")
        {
            return this.helm;
        }
        if (searchString == "tactical")
        {
            return this.tactical;
        }
        if (searchString == "engineering")
        {
            return this.engineering;
        }
        if (searchString == "science")
        {
            return this.science;
        }
        if (searchString == "viewscreen")
        {
            return this.viewscreen;
        }
        if (searchString == "backviewscreen")
        {
            return this.backviewscreen;
        }
        if (searchString == "extraseat1")
        {
            return this.extraSeat1;
        }
        if (searchString == "extraseat2")
        {
            return this.extraSeat2;
        }
        if (searchString == "extraseat3")
        {
            return this.extraSeat3;
        }

        return string.Empty;
    }

    /// <summary>
    /// TryParse leaves 0 on failure, so "", "abc" and out-of-range numbers all become 0.
    /// </summary>
    private int CheckInt(string s)
    {
        int v = 0;
        int.TryParse(s, out v);

        return v;
    }
    /// <summary>
    /// Only "true", in any letter case, gives true; "1", "yes" and empty text give false.
    /// </summary>
    private bool CheckBool(string s)
    {
        if (s.ToLower() == "true")
        {
            return true;
        }
        else
        {
            return false;
        }
    }


}
