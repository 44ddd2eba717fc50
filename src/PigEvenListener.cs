/*
 * Each parameterless public method posts one fixed Fabric event name through
 * EventManager.Instance, passing this GameObject as the source. Names under "minionpig/idle/" and
 * "boss/" cover the two character sets, and the last four methods post score events. No state is
 * kept, so the methods can be called in any order and any number of times.
 */
using UnityEngine;
using Fabric;

public class PigEvenListener : MonoBehaviour {
	public void piglaughlong()
	{
		// Every method depends on EventManager.Instance being available at the moment it is
		// called.
		EventManager.Instance.PostEvent("minionpig/idle/giggle/long", this.gameObject);
	}

	/// <summary>
	/// Boss methods reuse the minion suffix where both exist, e.g. laugh, taunt, nofnof, erf,
	/// angry, jump and scared.
	/// </summary>
	public void bosspiglaugh()
	{
		EventManager.Instance.PostEvent("boss/laugh", this.gameObject);
	}
	/// <summary>
	/// This is the short giggle; piglaughlong posts the long one.
	/// </summary>
	public void piglaugshort()
	{
		EventManager.Instance.PostEvent("minionpig/idle/giggle/short", this.gameObject);
	}

	public void pigtaunt()
	{
		EventManager.Instance.PostEvent("minionpig/idle/taunt", this.gameObject);
	}
	public void bosspigtaunt()
	{
		EventManager.Instance.PostEvent("boss/taunt", this.gameObject);
	}

	public void pignoff()
	{
		EventManager.Instance.PostEvent("minionpig/idle/nofnof", this.gameObject);
	}
	public void bosspignoff()
	{
		EventManager.Instance.PostEvent("boss/nofnof", this.gameObject);
	}

	public void pighello()
	{
		EventManager.Instance.PostEvent("minionpig/idle/hello", this.gameObject);
	}

	public void piggrunt()
	{
		EventManager.Instance.PostEvent("minionpig/idle/grunt", this.gameObject);
	}
	public void pigfart()
	{
		EventManager.Instance.PostEvent("minionpig/idle/fart", this.gameObject);
	}
	public void pigburp()
	{
		EventManager.Instance.PostEvent("minionpig/idle/burp", this.gameObject);
	}
	public void piglaugh()
	{
		EventManager.Instance.PostEvent("minionpig/idle/laugh", this.gameObject);
	}
	public void pigerf()
	{
		EventManager.Instance.PostEvent("minionpig/idle/erf", this.gameObject);
	}
	public void bosspigerf()
	{
		EventManager.Instance.PostEvent("boss/erf", this.gameObject);
	}

	public void pigsnore()
	{
		EventManager.Instance.PostEvent("minionpig/idle/snore", this.gameObject);
	}

	public void pigangry()
	{
		EventManager.Instance.PostEvent("minionpig/idle/angry", this.gameObject);
	}
	public void bosspigangry()
	{
		EventManager.Instance.PostEvent("boss/angry", this.gameObject);
	}
	public void pigjump()
	{
		EventManager.Instance.PostEvent("minionpig/idle/jump", this.gameObject);
	}
	public void bosspigjump()
	{
		EventManager.Instance.PostEvent("boss/jump", this.gameObject);
	}
	public void pigscared()
	{
		EventManager.Instance.PostEvent("minionpig/idle/scared", this.gameObject);
	}
	public void bosspigscared()
	{
		EventManager.Instance.PostEvent("boss/scared", this.gameObject);
	}
	/// <summary>
	/// bosspigfrustrated has no minion counterpart, while pighello, piggrunt, pigterror and pigfear
	/// have no boss one.
	/// </summary>
	public void bosspigfrustrated()
	{
		EventManager.Instance.PostEvent("boss/frustrated", this.gameObject);
	}
	public void pigterror()
	{
		EventManager.Instance.PostEvent("minionpig/idle/terror", this.gameObject);
	}
	public void pigfear()
	{
		EventManager.Instance.PostEvent("minionpig/idle/fear", this.gameObject);
	}

	//hatchling
	public void hatchlingscore()
	{
		// The event is posted under "blues/", not under a name matching the method.
		EventManager.Instance.PostEvent("blues/score", this.gameObject);
	}

	//red
	public void redscore()
	{
		EventManager.Instance.PostEvent("red/score", this.gameObject);
	}

	public void chuckscore()
	{
		EventManager.Instance.PostEvent("chuck/score", this.gameObject);
	}

	public void bombscore()
	{
		// The suffix here is "bombscore", unlike the plain "score" used by the other three score
		// methods.
		EventManager.Instance.PostEvent("bomb/bombscore", this.gameObject);
	}
}
