using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    void OpenShop()
    {
        Login();
        Run("call Scene_Base ShowPopupShop", "wait 1");
    }

    int[] BoughtSoms(int before)
    {
        // Relies on new soms being appended after the first `before` entries.
        return Player.BasketSom.Skip(before).Select(s => s.char_value).ToArray();
    }

    [Fact]
    public void EachBoxCostsItsLeafAndGivesSomsOfItsLevels()
    {
        OpenShop();
        // The costs are 10 for fabric (134→124), 35 for wooden (124→89) and 90 for magic. The
        // magic box is refused at 89 and opens at 90.
        Player.AddLeaf(134);
        int before = Player.BasketSom.Count;
        Run("call Panel_Box OpenFebricBox");
        Assert.Equal(124, Player.MyLeaf);
        // Fabric gives three soms of level 4–8, wooden five of 8–14, and magic five of 15–21.
        Assert.All(BoughtSoms(before), l => Assert.InRange(l, 4, 8));
        Assert.Equal(3, BoughtSoms(before).Length);
        Run("call Box_Fabric ClickClose", "call Panel_Box OpenWoodenBox");
        Assert.Equal(89, Player.MyLeaf);
        Assert.All(BoughtSoms(before + 3), l => Assert.InRange(l, 8, 14));
        Assert.Equal(5, BoughtSoms(before + 3).Length);
        Run("call Box_Wooden ClickClose", "call Panel_Box OpenMagicBox");
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Assert.Equal(89, Player.MyLeaf);
        Player.AddLeaf(1);
        Run("call Panel_Box OpenMagicBox");
        Assert.Equal(0, Player.MyLeaf);
        Assert.All(BoughtSoms(before + 8), l => Assert.InRange(l, 15, 21));
        Assert.Equal(5, BoughtSoms(before + 8).Length);
        Assert.Contains("Popup_Shop(Clone)/label_leaf = \"0\"", Program.Show());
        Run("wait 2", "call Box_Magic ClickClose");
        Assert.DoesNotContain("boxMagic", Program.Show());
    }

    [Fact]
    public void PaperBoxIsFreeThroughTheLoadingPopupThenCostsThreeLeafForHalfAnHour()
    {
        OpenShop();
        int before = Player.BasketSom.Count;
        Run("call Panel_Box OpenPaperBox", "wait 14.5");
        Assert.Equal(1, Player.FreeAdCount);
        // The free box gives one of three prizes: gold, a leaf or a som. Any of them passes.
        Assert.True(Player.MyGold >= 1000 || Player.MyLeaf == 1 || Player.BasketSom.Count == before + 1);
        // A half-hour wait, with a few seconds already gone.
        Assert.Contains("label_freeTime = \"29:", Program.Show());
        // Three leaf are added, so after paying 3 the count is back to where it started.
        long leaf = Player.MyLeaf + 3;
        Player.AddLeaf(3);
        before = Player.BasketSom.Count;
        Run("call Box_Paper ClickClose", "call Panel_Box OpenPaperBox");
        Assert.Equal(leaf - 3, Player.MyLeaf);
        Assert.InRange(BoughtSoms(before).Single(), 2, 4);
    }

    [Fact]
    public void FreePaperBoxShowsAFilledAdAfterFourSecondsAndOpensAgainAfterAFailedVideo()
    {
        OpenShop();
        Run("call Popup_shop OnCancel", "wait 1", "call Scene_Base ShowPopupShop", "wait 1"); // the first shop's ad handlers must be gone
        Run("call Panel_Box OpenPaperBox", "wait 2");
        AdColony.Ads.Fill();
        Run("wait 13");
        Assert.Equal(0, Player.FreeAdCount);
        AdColony.Ads.GrantReward();
        Assert.Equal(1, Player.FreeAdCount);
        // 31 minutes back puts the half-hour wait in the past.
        Player.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().AddMinutes(-31).Ticks.ToString();
        UnityEngine.Advertisements.Advertisement.Ready = true;
        Run("call Popup_shop OnCancel", "wait 1", "call Scene_Base ShowPopupShop", "wait 1", "call Panel_Box OpenPaperBox", "wait 1", "call Panel_Box OpenPaperBox");
        Assert.NotEqual("se_btn_error", AudioController.Played.Last());
    }

    [Fact]
    public void AfterTenFreePaperBoxesTodayThePaperBoxCostsLeafUntilTomorrow()
    {
        Login();
        // Ten free boxes already taken today means no free offer and no timer, only the price of
        // 3.
        Player.FreeAdCount = 10;
        Player.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
        Run("call Scene_Base ShowPopupShop", "wait 1");
        string screen = Program.Show();
        Assert.DoesNotContain("FREE", screen);
        Assert.DoesNotContain("label_freeTime", screen);
        Assert.Contains("obj_adBoxPrice/label = \"3\"", screen);
    }

    [Fact]
    public void HarvestUpgradeRaisesTheLevelForGoldUpToMax()
    {
        OpenShop();
        // 40600 = 100 for the first level plus 40500 for the remaining four, which leaves 0 at
        // level 5.
        Player.AddGold(40600);
        Run("call Popup_shop ClickHarvestTab", "call Panel_Harvest BuyProduct FasterSom");
        Assert.Equal(1, Player.makesom);
        Assert.Equal(40500, Player.MyGold);
        string screen = Program.Show();
        Assert.Contains("item0/label_desc = \"9 sec → 8 sec\"", screen);
        Assert.Contains("item0/obj_button/label_price = \"500\"", screen);
        Assert.Contains("Popup_Shop(Clone)/label_gold = \"40,500\"", screen);
        Run("call Panel_Harvest BuyProduct FasterSom", "call Panel_Harvest BuyProduct FasterSom", "call Panel_Harvest BuyProduct FasterSom", "call Panel_Harvest BuyProduct FasterSom");
        Assert.Equal(5, Player.makesom);
        Assert.Equal(0, Player.MyGold);
        screen = Program.Show();
        Assert.Contains("item0/label_desc = \"5 sec\"", screen);
        Assert.Contains("item0/obj_max/label = \"MAX\"", screen);
        // At MAX, item0 has no price line.
        Assert.DoesNotContain(screen.Split('\n'), l => l.Contains("item0/") && l.Contains("label_price"));
    }

    [Fact]
    public void NutrientLastsTenMinutesAndBlocksTheOtherKind()
    {
        OpenShop();
        Player.AddLeaf(6);
        // Nutrient costs 1 leaf (6→5). NutrientX4 is refused while it lasts.
        Run("call Popup_shop ClickHarvestTab", "call Panel_Harvest BuyProduct Nutrient", "call Panel_Harvest BuyProduct NutrientX4");
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Assert.Equal(5, Player.MyLeaf);
        // Ten minutes less the seconds already gone.
        Assert.Contains("obj_apply/label_ApplyTime = \"9:5", Program.Show());
        // After 600 s the nutrient has ended, and NutrientX4 takes the remaining 5 leaf.
        Run("wait 600", "call Panel_Harvest BuyProduct NutrientX4");
        Assert.Equal("se_upgrade", AudioController.Played.Last());
        Assert.Equal(0, Player.MyLeaf);
    }

    [Fact]
    public void AdventureUpgradeRaisesTheLevelForGold()
    {
        OpenShop();
        Player.AddGold(300);
        Player.reduceplanedamage = 2;
        Player.reducebirddamage = 5;
        // The first MoreHeart level costs the whole 300 gold.
        Run("call Popup_shop ClickAdventureTab", "call Panel_Adventure BuyProduct MoreHeart");
        Assert.Equal(1, Player.heartprobability);
        Assert.Equal(0, Player.MyGold);
        string screen = Program.Show();
        Assert.Contains("item0/label_desc = \"2% → 4%\"", screen);
        Assert.Contains("item3/label_desc = \"10% → 15%\"", screen);
        Assert.Contains("item4/label_desc = \"30%\"", screen);
        // With no gold left, LessBlockDamage is refused and the level stays 0.
        Run("call Panel_Adventure BuyProduct LessBlockDamage");
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Assert.Equal(0, Player.reduceblockdamage);
    }

    [Fact]
    public void LeafShopOpensOnTheLeafTab()
    {
        Login();
        ((Popup_shop)GameManager.Get().ShowPopup("Popup_Shop")).goToLeafshop = true;
        Run("wait 1");
        string screen = Program.Show();
        Assert.Contains("panel_leaf/product6 = \"1500 leaves\"", screen);
        Assert.DoesNotContain("panel_box", screen);
    }
}
