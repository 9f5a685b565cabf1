/*
 * Shows a paged leaderboard popup with two orders (wave level and amount made) and two views (the
 * global list and the player's own surroundings), filled from RANKING server packets. Start
 * records tab rest positions, wires the list view's count and row callbacks, and requests the
 * first page of the made-amount global ranking. Tab clicks change current_menu or current_order
 * and request a view's data only while its list is still empty. HandleEvent appends each
 * RANKING_RESULT to one of four lists chosen by result type. OnUpdateItem draws rows from the list
 * matching the current pair and asks for the next global page when the last loaded row is drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using som;

public class Popup_Rank : Popup_Base
{
    [HideInInspector]
    public enum MENU
    {
        TOTAL_RANK = 0,
        MY_RANK
    }

    [HideInInspector]
    public enum ORDER
    {
        WAVE_LEVEL = 0,
        MADE_AMOUNT
    }

    /// <summary>
    /// Page size used to derive the next page number from the loaded row count; for example, 30
    /// loaded rows give page 2.
    /// </summary>
    private int itemPerPage = 30;

    /// <summary>
    /// Last page number requested for each global list. Both start at 1 because the first request
    /// sends page 1, and they only grow, so each page is asked for at most once.
    /// </summary>
    private int CurrentPageNum_wave = 1;
    private int CurrentPageNum_made = 1;

    /// <summary>
    /// Tab buttons. For left_menu, index 0 is TOTAL_RANK and index 1 is MY_RANK. For left_order,
    /// index 0 goes with MADE_AMOUNT and index 1 with WAVE_LEVEL, as Refresh_Menu shows.
    /// </summary>
    public GameObject[] left_menu = new GameObject[2];
    public GameObject[] left_order = new GameObject[2];

    /// <summary>
    /// Rest ([0]) and selected ([1]) local positions of each tab, captured in Start before any tab
    /// is moved.
    /// </summary>
    private Vector3[] pSomMade = new Vector3[2];
    private Vector3[] pAdventure = new Vector3[2];

    private Vector3[] pTotal = new Vector3[2];
    private Vector3[] pMy = new Vector3[2];

    /// <summary>
    /// Global rankings accumulated page by page. An empty list means its first page has not arrived
    /// yet, which both HandleEvent and Click_Left_Menu test.
    /// </summary>
    private List<som.TRanking> waveRanking = new List<som.TRanking>();
    private List<som.TRanking> madeRanking = new List<som.TRanking>();

    public CUIListView listView;

    public Popup_Rank.MENU current_menu = MENU.TOTAL_RANK;
    public Popup_Rank.ORDER current_order;

    [HideInInspector]
    public bool isAlreadySend = false;

    /// <summary>
    /// Total ranked count from the latest result of the matching order, used as the denominator for
    /// percentage ranks. A MY_ result overwrites the value set by a global result of the same
    /// order, and vice versa.
    /// </summary>
    private long waveTotal = 0;
    private long madeTotal = 0;

    public Color first_Color;
    public Color second_Color;
    public Color third_Color;
    public Color default_Color;

    public Color basic_back;
    public Color my_back;

    public Color default_font;
    public Color rank_font;

    /// <summary>
    /// Entries around the player's own rank, filled once from the first non-empty MY_ result and
    /// never extended.
    /// </summary>
    List<som.TRanking> myWaveRanking = new List<som.TRanking>();
    List<som.TRanking> myMadeRanking = new List<som.TRanking>();

    private void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {
        // Order tabs rise by 10 units when selected, and menu tabs shift right by 10 or 12. These
        // positions must be read here, while every tab still sits at rest.
        pSomMade[0] = left_order[0].transform.localPosition;
        pSomMade[1] = left_order[0].transform.localPosition + (Vector3.up * 10);

        pAdventure[0] = left_order[1].transform.localPosition;
        pAdventure[1] = left_order[1].transform.localPosition + (Vector3.up * 10);

        pTotal[0] = left_menu[0].transform.localPosition;
        pTotal[1] = left_menu[0].transform.localPosition + (Vector3.right * 10);

        pMy[0] = left_menu[1].transform.localPosition;
        pMy[1] = left_menu[1].transform.localPosition + (Vector3.right * 12);

        current_order = ORDER.MADE_AMOUNT;
        current_menu = MENU.TOTAL_RANK;

        // Callbacks are assigned before Init so the list view can query the count and fill rows
        // from the start.
        listView.OnUpdateItem = OnUpdateItem;
        listView.OnGetItemCount = OnGetItemCount;

        listView.Init();

        // Only the made-amount global list is fetched up front, matching the
        // MADE_AMOUNT/TOTAL_RANK default; Click_Left_Menu never requests this list itself.
        RequestMadeRank(false);
        Refresh_Menu();
    }

    // Update is called once per frame
    private void Update()
    {

    }
        
    /// <summary>
    /// Requests page 1 of the wave ranking. With _isMyrank, the player ID is sent and the MY_ type
    /// asks for the entries around the player.
    /// </summary>
    private void RequestWaveLevelRank(bool _isMyrank = false)
    {
        som.Packet packet = new Packet();
        som.Ranking ranking = new Ranking();

        packet.type = Packet.Type.RANKING;
        ranking.page = 1;

		if(_isMyrank)
        {
            ranking.playerID = GameManager.Get().tplayer.id;
            ranking.type = som.RANKING_TYPE.RANKING_TYPE_MY_WAVELEVEL;
        }
        else
        {
            ranking.type = som.RANKING_TYPE.RANKING_TYPE_WAVELEVEL;
        }		

        Utility.AppendValue(packet, ranking);
        HttpConnection.Get().SendPacket(packet);
    }

    /// <summary>
    /// Same as RequestWaveLevelRank, but for the made-amount ranking types.
    /// </summary>
    private void RequestMadeRank(bool _isMyrank = false)
    {
        som.Packet packet = new Packet();
        som.Ranking ranking = new Ranking();

        packet.type = Packet.Type.RANKING;
        ranking.page = 1;

        if (_isMyrank)
        {
            ranking.playerID = GameManager.Get().tplayer.id;
            ranking.type = som.RANKING_TYPE.RANKING_TYPE_MY_MADE_SOM;
        }
        else
        {
            ranking.type = som.RANKING_TYPE.RANKING_TYPE_MADE_SOM;
        }
        
        Utility.AppendValue(packet, ranking);
        HttpConnection.Get().SendPacket(packet);
    }

    /// <summary>
    /// Sends a page request for the global list currently shown, using the page number OnUpdateItem
    /// has just stored. MY_RANK views send nothing.
    /// </summary>
    public void RequestNextPage()
    {
        if(current_menu == MENU.TOTAL_RANK && current_order == ORDER.WAVE_LEVEL)
        {
            som.Packet packet = new Packet();
            som.Ranking ranking = new Ranking();

            packet.type = Packet.Type.RANKING;
            ranking.type = RANKING_TYPE.RANKING_TYPE_WAVELEVEL;
            ranking.page = CurrentPageNum_wave;

            Utility.AppendValue(packet, ranking);
            HttpConnection.Get().SendPacket(packet);
        }
        else if (current_menu == MENU.TOTAL_RANK && current_order == ORDER.MADE_AMOUNT)
        {
            som.Packet packet = new Packet();
            som.Ranking ranking = new Ranking();

            packet.type = Packet.Type.RANKING;
            ranking.type = RANKING_TYPE.RANKING_TYPE_MADE_SOM;
            ranking.page = CurrentPageNum_made;

            Utility.AppendValue(packet, ranking);
            HttpConnection.Get().SendPacket(packet);
        }
    }

    /// <summary>
    /// Routes RANKING_RESULT packets by result type. Other packet types are ignored, and a result
    /// with an empty rankList only updates the total.
    /// </summary>
    public override void HandleEvent(GameEvent e)
    {
        if (e.type == GameEventType.MESSAGE)
        {
            som.Packet packet = e.args[0] as som.Packet;

            if (packet.type == Packet.Type.RANKING_RESULT)
            {
                som.RankingResult result = Utility.GetExtensible<som.RankingResult>(packet);
                if (result.type == RANKING_TYPE.RANKING_TYPE_WAVELEVEL)
                {
                    waveTotal = result.totalCount;
                    if (result.rankList.Count > 0)
                    {
                        // First page: the list was empty, so Refresh resets the view and focuses
                        // the top. Later pages only call listView.Refresh, which leaves the view
                        // where it is.
                        if (waveRanking.Count == 0)
                        {
                            waveRanking.AddRange(result.rankList);
                            Refresh();
                        }
                        else
                        {
                            waveRanking.AddRange(result.rankList);
                            listView.Refresh();
                        }
                    }

                }
                else if (result.type == RANKING_TYPE.RANKING_TYPE_MADE_SOM)
                {
                    madeTotal = result.totalCount;
                    if (result.rankList.Count > 0)
                    {
                        if (madeRanking.Count == 0)
                        {
                            madeRanking.AddRange(result.rankList);
                            Refresh();
                        }
                        else
                        {
                            madeRanking.AddRange(result.rankList);
                            listView.Refresh();
                        }
                    }

                }
                else if (result.type == RANKING_TYPE.RANKING_TYPE_MY_WAVELEVEL)
                {
                    waveTotal = result.totalCount;
                    if (result.rankList.Count > 0)
                    {
                        // Own-rank lists accept only their first non-empty result; any later one
                        // is ignored.
                        if (myWaveRanking.Count == 0)
                        {
                            myWaveRanking.AddRange(result.rankList);
                            Refresh();
                        }
                    }

                }
                else if (result.type == RANKING_TYPE.RANKING_TYPE_MY_MADE_SOM)
                {
                    madeTotal = result.totalCount;
                    if (result.rankList.Count > 0)
                    {
                        if (myMadeRanking.Count == 0)
                        {
                            myMadeRanking.AddRange(result.rankList);
                            Refresh();
                        }
                    }

                }
            }

        }
    }

    /// <summary>
    /// Rebuilds the list view for the current view. Global views focus row 0, and own-rank views
    /// focus the row whose playerID equals the local player's. FindIndex returns -1 when no such
    /// row exists, and that value is passed to SetFocus unchanged.
    /// </summary>
    public void Refresh()
    {
        if (current_menu == MENU.TOTAL_RANK)
        {
            listView.Reset();
            listView.SetFocus(0);
        }
        else
        {
            listView.Reset();

            int index = 0;
            if(current_order == ORDER.MADE_AMOUNT)
            {
                index = myMadeRanking.FindIndex(delegate(som.TRanking obj)
                {
                    return obj.playerID == GameManager.Get().tplayer.id;
                }
                );
            }
            else
            {
                index = myWaveRanking.FindIndex(delegate(som.TRanking obj)
                {
                    return obj.playerID == GameManager.Get().tplayer.id;
                }
                );
            }

            listView.SetFocus(index);
        }
    }

    /// <summary>
    /// Moves the tabs to show the current selection, then redraws the list. It runs after every tab
    /// click and once in Start.
    /// </summary>
    private void Refresh_Menu()
    {
        if (current_order == ORDER.WAVE_LEVEL)
        {
            left_order[0].transform.localPosition = pSomMade[0];
            left_order[1].transform.localPosition = pAdventure[1];
        }
        else
        {
            left_order[0].transform.localPosition = pSomMade[1];
            left_order[1].transform.localPosition = pAdventure[0];
        }

        left_menu[0].transform.localPosition = current_menu == MENU.TOTAL_RANK ? pTotal[1] : pTotal[0];
        left_menu[1].transform.localPosition = current_menu == MENU.MY_RANK ? pMy[1] : pMy[0];

        Refresh();
    }

    /// <summary>
    /// _menu is a tab name: Tab1 and Tab2 set the order, Total and My set the menu. A click changes
    /// only one of the two, and the other keeps its value.
    /// </summary>
    public void Click_Left_Menu(string _menu)
    {
        AudioController.Play("se_base_btn");

        if (_menu == "Tab1")
        {
            current_order = ORDER.WAVE_LEVEL;
        }
        else if (_menu == "Tab2")
        {
            current_order = ORDER.MADE_AMOUNT;
        }

        if (_menu == "Total")
        {
            current_menu = MENU.TOTAL_RANK;
        }
        else if(_menu == "My")
        {
            current_menu = MENU.MY_RANK;
        }

        // Each view is fetched only while its list is empty, so switching back and forth does not
        // resend requests. The global made list is left out because Start requests it.
        if(current_menu == MENU.TOTAL_RANK && current_order == ORDER.WAVE_LEVEL && waveRanking.Count == 0)
        {
            RequestWaveLevelRank(false);
        }

        if (current_menu == MENU.MY_RANK && current_order == ORDER.WAVE_LEVEL && myWaveRanking.Count == 0)
        {
           RequestWaveLevelRank(true);
        }

        if (current_menu == MENU.MY_RANK && current_order == ORDER.MADE_AMOUNT && myMadeRanking.Count == 0)
        {
            RequestMadeRank(true);
        }

        Refresh_Menu();
    }
    
    /// <summary>
    /// Row count for the list view, taken from the list that matches the current order and menu. It
    /// must agree with the list OnUpdateItem reads, or rows index past the end.
    /// </summary>
    public int OnGetItemCount()
    {
        if (current_order == ORDER.WAVE_LEVEL && current_menu == MENU.TOTAL_RANK)
        {
            return waveRanking.Count;
        }
        else if (current_order == ORDER.MADE_AMOUNT && current_menu == MENU.TOTAL_RANK)
        {
            return madeRanking.Count;
        }
        else if (current_order == ORDER.WAVE_LEVEL && current_menu == MENU.MY_RANK)
        {
            return myWaveRanking.Count;
        }
        else
        {
            return myMadeRanking.Count;
        }
    }

    /// <summary>
    /// Fills the cell for _index from the list of the current view. The four branches differ only
    /// in source list, the total used for percentages, the score text, and whether paging happens.
    /// </summary>
    public void OnUpdateItem(int _index, GameObject _obj)
    {
        Cell_One_Rank prefab = _obj.GetComponent<Cell_One_Rank>();
        if (current_order == ORDER.WAVE_LEVEL && current_menu == MENU.TOTAL_RANK)
        {
            int total = waveRanking.Count;
            // When the last loaded row is drawn, the next page is derived from the count. With 30
            // rows, 30/30+1 = 2 is higher than page 1, so page 2 is requested. If the server then
            // returned 15 rows, 45/30+1 = 2 is not higher, so no further request is made.
            if( (_index + 1) == total)
            {
                int nextPage = total / itemPerPage + 1;
                if (nextPage > CurrentPageNum_wave)
                {
                    CurrentPageNum_wave = nextPage;
                    RequestNextPage();
                }
            }

            som.TRanking iter = waveRanking[_index];

            // An empty nickname is replaced by a fixed prefix plus playerID times 158, padded to
            // at least four digits; for example, playerID 3 gives 474, shown as 0474.
            if (iter.nickname.Length == 0)
            {
                prefab.label_nickname.text = string.Format("목화농부_a{0:0000}", iter.playerID*158);
            }
            else
            {
                prefab.label_nickname.text = iter.nickname;
            }

            if (iter.playerID == GameManager.Get().tplayer.id)
            {
                prefab.sprite_back.color = my_back;
            }
            else
            {
                prefab.sprite_back.color = basic_back;
            }

            // Ranks of 10000 and above are shown as a percentage of waveTotal with one decimal;
            // for example, rank 12000 of 48000 gives 25.0%. Lower ranks show the plain number.
            if (iter.rank >= 10000)
            {
                float rank_percent = ((float)iter.rank / (float)waveTotal) * 100.0f;
                prefab.label_rank.text = string.Format("{0:0.0}%", rank_percent);
            }
            else
            {
                prefab.label_rank.text = iter.rank.ToString();
            }

            prefab.label_playTime.text = string.Format("{0}m", iter.highestDistance);

            // Ranks 1 to 3 get their own badge colour, and all others use default_Color.
            if (iter.rank == 1)
            {
                prefab.sprite_rank.color = first_Color;
            }
            else if (iter.rank == 2)
            {
                prefab.sprite_rank.color = second_Color;
            }
            else if (iter.rank == 3)
            {
                prefab.sprite_rank.color = third_Color;
            }
            else
            {
                prefab.sprite_rank.color = default_Color;
            }

            prefab.baseInfo = iter;
            prefab.parent = this;

            Utility.SetActive(prefab, true);
        }
        else if (current_order == ORDER.MADE_AMOUNT && current_menu == MENU.TOTAL_RANK)
        {
            int total = madeRanking.Count;
            if ((_index + 1) == total)
            {
                int nextPage = total / itemPerPage + 1;
                if (nextPage > CurrentPageNum_made)
                {
                    CurrentPageNum_made = nextPage;
                    RequestNextPage();
                }
            }

            som.TRanking iter = madeRanking[_index];

            if (iter.nickname.Length == 0)
            {
                prefab.label_nickname.text =  string.Format("목화농부_a{0:0000}", iter.playerID * 158);
            }
            else
            {
                prefab.label_nickname.text = iter.nickname;
            }

            if (iter.playerID == GameManager.Get().tplayer.id)
            {
                prefab.sprite_back.color = my_back;
            }
            else
            {
                prefab.sprite_back.color = basic_back;
            }

            if (iter.rank >= 10000)
            {
                float rank_percent = ((float)iter.rank / (float)madeTotal) * 100.0f;
                prefab.label_rank.text = string.Format("{0:0.0}%", rank_percent);
            }
            else
            {
                prefab.label_rank.text = iter.rank.ToString();
            }

            // The score text comes from the localized format string S00147, filled with
            // totalMadeSom.
            prefab.label_playTime.text = string.Format(Localization.Get("S00147"), iter.totalMadeSom);

            if (iter.rank == 1)
            {
                prefab.sprite_rank.color = first_Color;
            }
            else if (iter.rank == 2)
            {
                prefab.sprite_rank.color = second_Color;
            }
            else if (iter.rank == 3)
            {
                prefab.sprite_rank.color = third_Color;
            }
            else
            {
                prefab.sprite_rank.color = default_Color;
            }

            prefab.baseInfo = iter;
            prefab.parent = this;

            Utility.SetActive(prefab, true);
        }
        else if (current_order == ORDER.WAVE_LEVEL && current_menu == MENU.MY_RANK)
        {
            // Own-rank rows do no paging; they come from the single MY_ result.
            som.TRanking iter = myWaveRanking[_index];

            if (iter.nickname.Length == 0)
            {
                prefab.label_nickname.text = string.Format("목화농부_a{0:0000}", iter.playerID * 158);
            }
            else
            {
                prefab.label_nickname.text = iter.nickname;
            }

            if (iter.playerID == GameManager.Get().tplayer.id)
            {
                prefab.sprite_back.color = my_back;
            }
            else
            {
                prefab.sprite_back.color = basic_back;
            }

            if (iter.rank >= 10000)
            {
                float rank_percent = ((float)iter.rank / (float)waveTotal) * 100.0f;
                prefab.label_rank.text = string.Format("{0:0.0}%", rank_percent);
            }
            else
            {
                prefab.label_rank.text = iter.rank.ToString();
            }

            prefab.label_playTime.text = string.Format("{0}m", iter.highestDistance);

            if (iter.rank == 1)
            {
                prefab.sprite_rank.color = first_Color;
            }
            else if (iter.rank == 2)
            {
                prefab.sprite_rank.color = second_Color;
            }
            else if (iter.rank == 3)
            {
                prefab.sprite_rank.color = third_Color;
            }
            else
            {
                prefab.sprite_rank.color = default_Color;
            }

            prefab.baseInfo = iter;
            prefab.parent = this;

            Utility.SetActive(prefab, true);
        }
        else if (current_order == ORDER.MADE_AMOUNT && current_menu == MENU.MY_RANK)
        {
            som.TRanking iter = myMadeRanking[_index];
            if (iter.nickname.Length == 0)
            {
                prefab.label_nickname.text = string.Format("목화농부_a{0:0000}", iter.playerID * 158);
            }
            else
            {
                prefab.label_nickname.text = iter.nickname;
            }

            if (iter.playerID == GameManager.Get().tplayer.id)
            {
                prefab.sprite_back.color = my_back;
            }
            else
            {
                prefab.sprite_back.color = basic_back;
            }

            if (iter.rank >= 10000)
            {
                float rank_percent = ((float)iter.rank / (float)madeTotal) * 100.0f;
                prefab.label_rank.text = string.Format("{0:0.0}%", rank_percent);
            }
            else
            {
                prefab.label_rank.text = iter.rank.ToString();
            }

            prefab.label_playTime.text = string.Format(Localization.Get("S00147"), iter.totalMadeSom);

            if (iter.rank == 1)
            {
                prefab.sprite_rank.color = first_Color;
            }
            else if (iter.rank == 2)
            {
                prefab.sprite_rank.color = second_Color;
            }
            else if (iter.rank == 3)
            {
                prefab.sprite_rank.color = third_Color;
            }
            else
            {
                prefab.sprite_rank.color = default_Color;
            }

            prefab.baseInfo = iter;
            prefab.parent = this;

            Utility.SetActive(prefab, true);
        }
    }

    /// <summary>
    /// Closes through Popup_Base.OnCancel.
    /// </summary>
    public void CloseWindow()
    {
        OnCancel();
    }
}
