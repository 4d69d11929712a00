// A level's closing story: played as the opening one is.
public class LevelFinishStory : LevelStartStory
{
}
