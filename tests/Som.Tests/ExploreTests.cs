/*
 * Plays the explore scene with the first som and checks how a run ends, what bricks, coins and
 * bonus soms do on contact, the start items, pause and quit, and the bonus payout. Start loads the
 * scene after Login. Touching takes a pooled object and puts it on the som, so the next frames
 * handle the contact. Tests wait about five seconds before acting, since at four seconds the
 * counter label still shows 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ExploreTests : GameTest
{
    static Scene_Explore Explore => Scene_Explore.Get();

    /// <summary>
    /// Builds the score label text, for example a distance of 1234.56 gives "1,234.6m" under an
    /// English-style culture.
    /// </summary>
    static string Score(double distance) => string.Format("label_score = \"{0:#,##0.0}m\"", distance);

    // After Login() and any setup: the adventure with the first som.
    static void Start()
    {
        GameManager.Get().exploer_charID = "som01";
        SceneManager.LoadScene("Scene_Explore");
        // One frame lets the scene start before Scene_Explore.Get is used.
        Host.Frame();
    }

    static GameObject Touching(ObjectPoolMrg.TYPE type)
    {
        GameObject go = Explore.poolMrg.PopObject(type);
        // Placing the object at the som's position makes it touch the som on the next frames.
        go.transform.position = Explore.mySom.transform.position;
        return go;
    }

    [Fact]
    public void ARunEndsAtZeroHpWithTheScoreBoardAndTheBestDistanceKept()
    {
        Login();
        Start();
        Run("wait 4");
        Assert.Contains("label_counter = \"1\"", Program.Show());
        // Fifteen more seconds of running drains HP to 0 of 200 and brings up the score board.
        Run("wait 15");
        double distance = Explore.result_distance;
        Assert.True(distance > 0);
        Assert.Contains("label_hp = \"0/200\"", Program.Show());
        Assert.Contains(Score(distance), Program.Show());
        Assert.Contains("label_coin = \"" + Explore.goldCount + "\"", Program.Show());
        // This run's distance must be kept as the best one.
        Assert.Equal(distance, Player.highestdistance);
        Run("call Popup_ScoreBoard GoToBasket", "wait 0.1");
        Assert.Equal("Scene_Basket", Scene);
    }

    [Fact]
    public void ABrickHurtsLessByTheShopsBlockLevel()
    {
        Login();
        // With block level 5, a 20-damage brick costs 14 HP, taking 200 down to 186.
        Player.reduceblockdamage = 5;
        Start();
        Run("wait 5.1");
        Touching(ObjectPoolMrg.TYPE.BRICK).GetComponent<Cell_Brick>().damage = 20;
        Run("wait 0.02");
        Assert.Equal("186/200", Explore.label_hp.text);
    }

    [Fact]
    public void ATouchedCoinIsCollected()
    {
        Login();
        Start();
        Run("wait 5.1");
        long gold = Player.MyGold;
        // Setting isMove sends the coin to the som. After 0.3 seconds it counts once in the run
        // and once in the player's gold.
        Touching(ObjectPoolMrg.TYPE.COIN).GetComponent<Cell_Bonus>().isMove = true;
        Run("wait 0.3");
        Assert.Equal(1, Explore.goldCount);
        Assert.Equal(gold + 1, Player.MyGold);
    }

    [Fact]
    public void ACollectedBonusSomGoesBackToItsPool()
    {
        Login();
        Start();
        Run("wait 5.1");
        Cell_Bonus som = Touching(ObjectPoolMrg.TYPE.SOM).GetComponent<Cell_Bonus>();
        som.SetSomLevel(1);
        som.isMove = true;
        Run("wait 0.3");
        ObjectPoolMrg pool = Explore.poolMrg;
        // The collected som must be among the next three objects taken from the pool, which shows
        // it went back.
        Assert.Contains(som.gameObject, new[] { pool.PopObject(ObjectPoolMrg.TYPE.SOM), pool.PopObject(ObjectPoolMrg.TYPE.SOM), pool.PopObject(ObjectPoolMrg.TYPE.SOM) });
    }

    [Fact]
    public void HpDrainedOverTimeUsesTheResume()
    {
        Login();
        // 700 gold is exactly the price of item 3, the resume.
        Player.gold = 700;
        Start();
        Run("call Popup_StartItem ClickProduct Btn_item3");
        // With no gravity the som cannot fall, so only the HP drain hurts it.
        Explore.mySom.gravity = Vector3.zero; // it hovers: only the drain hurts it
        Run("wait 5.1");
        // This leaves 1 of 200 HP, so the next drain would end the run.
        Explore.mySom.AddHP(-199); // 1 HP left for the next drain
        Run("wait 2");
        // Instead of ending, the run goes into the resume state.
        Assert.Equal(OneSomExploer.ACTION_TYPE.RESUME, Explore.mySom.current_state);
        Assert.Contains("se_hp_burn", Program.Show());
    }

    [Fact]
    public void StartItemsArePaidForAndASecondTapRefunds()
    {
        Login();
        Player.gold = 1000;
        Start();
        // Item 1 costs 300 and doubles HP from 200 to 400.
        Run("call Popup_StartItem ClickProduct Btn_item1");
        Assert.Equal(700, Player.MyGold);
        Assert.Contains("label_hp = \"400/400\"", Program.Show());
        // A second tap on the same item refunds it and puts HP back to 200.
        Run("call Popup_StartItem ClickProduct Btn_item1");
        Assert.Equal(1000, Player.MyGold);
        Assert.Contains("label_hp = \"200/200\"", Program.Show());
        // Item 3 spends 700 of the 1000, so item 2 cannot be paid for: magnet stays off and the
        // error sound plays.
        Run("call Popup_StartItem ClickProduct Btn_item3", "call Popup_StartItem ClickProduct Btn_item2");
        Assert.Equal(300, Player.MyGold);
        Assert.True(Explore.isResume);
        Assert.False(Explore.isMagnet);
        Assert.EndsWith("se_btn_error", Program.Show().Trim());
    }

    [Fact]
    public void PauseStopsTheRunAndQuitShowsTheScoreBoard()
    {
        Login();
        Start();
        Run("wait 6", "call Scene_Explore ShowPause");
        double distance = Explore.result_distance;
        Run("wait 2");
        // While paused the distance does not grow.
        Assert.Equal(distance, Explore.result_distance);
        Run("call Scene_Explore ResumeGame", "call Scene_Explore ShowPause");
        // Resuming and pausing again shows the distance grew between the two pauses.
        Assert.True(Explore.result_distance > distance);
        Run("call Popup_Pause QuitGame", "wait 2.1");
        Assert.Contains(Score(Explore.result_distance), Program.Show());
    }

    [Fact]
    public void TheBonusPaysTheCoinsFourTimesAfterTheLoadingPopup()
    {
        Login();
        Start();
        Run("wait 6", "call Scene_Explore ShowPause", "call Popup_Pause QuitGame", "wait 0.2");
        // Five coins collected: the bonus must pay four times that, 20 gold.
        Explore.goldCount = 5;
        long gold = Player.MyGold;
        Run("call Popup_ScoreBoard ReqeustBonus");
        Assert.Contains("popups: Popup_Loading2D", Program.Show());
        // The 14.1-second wait passes the loading popup, which pays the bonus and goes to the
        // basket.
        Run("wait 14.1");
        Assert.Equal(gold + 20, Player.MyGold);
        Assert.Equal("Scene_Basket", Scene);
    }
}
