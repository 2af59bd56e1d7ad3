/*
 * Throttles web-service requests per category. Each category index in a 10-slot array holds a list
 * of calls, each stamped with Time.time when it was registered. CanCall allows a request when the
 * category has no list, when no call with the same ID is registered, or when the first match is
 * more than 5 seconds old. UnRegisterCall removes the first call with a matching ID.
 */
using UnityEngine;
using System.Collections;

public class WebServiceCall
{
	public int	Id;
	public float CallTime;
	public ArrayList Calls;
	
	public	WebServiceCall(int id)
	{
		Calls = new ArrayList();
		
		Id = id;
		CallTime =  Time.time;
	}
}

public static class WebServiceCallManager
{
	/// <summary>
	/// Indexed by category, so a category must be between 0 and 9; a slot stays null until its
	/// first RegisterCall.
	/// </summary>
	public static	ArrayList[] WebServiceCalls = new ArrayList[10];
	
	public	static void trace(string msg)
	{
		Defs.Log("[WebServiceCallManager]"+msg);
	}
	
	public	static	void	RegisterCall(int category, int id = 0)
	{
		WebServiceCall call = new WebServiceCall(id);
		if( WebServiceCalls[category] == null )
			WebServiceCalls[category] = new ArrayList();
		WebServiceCalls[category].Add(call);
		trace("registering call cat:"+category + " id:"+id);
	}
	
	public	static	void	UnRegisterCall(int category, int id)
	{
		if( WebServiceCalls[category] == null )
			return;
		
		foreach( WebServiceCall wcall in WebServiceCalls[category])
		{
			if( wcall.Id == id )
			{
				WebServiceCalls[category].Remove(wcall);
				trace("UnRegisterCall call cat:"+category + " id:"+id);
				// The break right after Remove matters: changing an ArrayList while a foreach runs
				// over it makes the next step of the loop throw.
				break;
			}
		}
		
	}
	
	public	static	bool	CanCall(int category, int id = 0)
	{		
		if( WebServiceCalls[category] == null )
			return true;
		
		float	tNow = Time.time;
		// A local named like Defs.SERVERWAIT_TIMEOUT_TIME but set to 5, so this check waits 5
		// seconds, not the 15 defined in Defs.
		float	SERVERWAIT_TIMEOUT_TIME = 5;
		
		foreach( WebServiceCall wcall in WebServiceCalls[category])
		{
			
			if( wcall.Id == id )
			{
				// Only the first matching entry is checked. Registered at 10.0 and asked at 15.5
				// gives 5.5 and true; a gap of exactly 5 gives false.
				if( ( tNow - wcall.CallTime ) > SERVERWAIT_TIMEOUT_TIME )
				{
					return true;	
				}
				else
				{
					return false;
				}
			}
		}		
		
		return true;
	}
}
