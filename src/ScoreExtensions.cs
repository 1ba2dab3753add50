using ExitGames.Client.Photon;

public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int newScore)
    {
        Hashtable score = new Hashtable();  // using PUN's implementation of Hashtable
        score["score"] = newScore;

        player.SetCustomProperties(score);  // this locally sets the score and will sync it in-game asap.
    }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
    {
        // An unset score counts as 0, so the first add stores just the increment.
        int current = player.GetScore();
        current = current + scoreToAddToCurrent;

        Hashtable score = new Hashtable();  // using PUN's implementation of Hashtable
        score["score"] = current;

        player.SetCustomProperties(score);  // this locally sets the score and will sync it in-game asap.
    }

    public static int GetScore(this PhotonPlayer player)
    {
        object scoreObj;
        if (player.customProperties.TryGetValue("score", out scoreObj))
        {
            // The stored value must be a boxed int; any other type throws InvalidCastException
            // here.
            return (int)scoreObj;
        }
        return 0;
    }
}
