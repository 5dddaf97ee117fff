/// <summary>
/// Plain field bag for one level: text, scene, score and star requirements, time limit.
/// </summary>
public class LevelProgression 
{
	public string name;
	public string blurb;
	public string scene;
	public int scoreRequired;
	public int starsRequired;
	public float timeLimit;
		
}
