/// <summary>
/// Keeps one player's passing, rushing, receiving and defensive totals as public serializable
/// fields. Distances are stored as floats and read back as whole yards: the yard getters and the
/// averages run each total through ConvertToYards, which scales by the meters-to-yards factor and
/// rounds. The Update*Long methods apply the same conversion and keep only the largest result seen.
/// </summary>
[System.Serializable]
public class PlayerStatistics_2m{
    
	public int passAttempts;
	public int passCompletions;
	public float passYards;
	public int passTouchdowns;
	public int passInterceptions;
	public int passLong;
	public int timesSacked;
	
	public int rushingAttempts;
	public float rushingYards;
	public int rushingTouchdowns;
	public int rushingLong;
	
	public int receivingCatches;
	public float receivingYards;
	public int receivingTouchdowns;
	public int receivingLong;
	
	public int tackles;
	public int sacks;
	public int interceptions;
	
	
	private int ConvertToYards(float n)
	{
		// For example, 45.7 times 1.0936133 is about 49.98, which rounds to 50.
		return UnityEngine.Mathf.RoundToInt(n * 1.0936133f);
	}
	
	public int GetPassAttempts(){
		return passAttempts;
	}
	
	public int GetPassCompletions(){
		return passCompletions;
	}
	
	public int GetPassYards(){
		return ConvertToYards(passYards);
	}
	
	public int GetPassTouchdowns(){
		return passTouchdowns;
	}
	
	public int GetPassInterceptions(){
		return passInterceptions;
	}
	
	public void UpdatePassLong(float n){
		int yards = ConvertToYards(n);
		// The comparison uses the rounded yards, so a longer raw distance that rounds to the
		// current record leaves it unchanged; since the field starts at 0, losses never set it.
		if(yards > passLong){
			passLong = yards;	
		}
	}
	
	public int GetTimesSacked(){
		return timesSacked;
	}

	public int GetRushingAttempts(){
		return rushingAttempts;
	}
	
	public int GetRushingYards(){
		return ConvertToYards(rushingYards);
	}
	
	public int GetRushingTouchdowns(){
		return rushingTouchdowns;
	}
	
	public void UpdateRushingLong(float n){
		int yards = ConvertToYards(n);
		if(yards > rushingLong){
			rushingLong = yards;	
		}
	}
	
	public float GetRushingAverage(){
		// The yards are rounded to an integer before dividing, so with 10 yards on 3 attempts the
		// result is 3.333; with zero attempts the float division yields NaN or infinity and does
		// not throw.
		return (float)GetRushingYards() / (float)rushingAttempts;
	}
	
	public int GetReceivingCatches(){
		return receivingCatches;
	}
	
	public int GetReceivingYards(){
		return ConvertToYards(receivingYards);
	}
	
	public int GetReceivingTouchdowns(){
		return receivingTouchdowns;
	}
	
	public void UpdateReceivingLong(float n){
		int yards = ConvertToYards(n);
		if(yards > receivingLong){
			receivingLong = yards;	
		}
	}
	
	public float GetReceivingAverage(){
		return (float)GetReceivingYards() / (float)receivingCatches;
	}
	
	public int GetTackles(){
		return tackles;
	}
	
	public int GetSacks(){
		return sacks;
	}
	
	public int GetInterceptions(){
		return interceptions;
	}

    /// <summary>
    /// True as soon as any one of the three defensive counts is positive.
    /// </summary>
    public bool HasDefensiveStats(){
	    return (tackles > 0 || sacks > 0 || interceptions > 0);
    }
}
