// Stand-in for the game's server (not available here): answers each som.Packet the game POSTs to a
// loopback URL with the matching *_RESULT packet, and keeps its players in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using ProtoBuf;
using som;

namespace GameServer
{
    public class PlayerData
    {
        public TPlayer player = new TPlayer();
        public TAd ad = new TAd();
        public TAdventure adventure = new TAdventure();
        public TBasket basket = new TBasket();
        public TShop shop = new TShop();
        public List<TGiftBox> giftBoxes = new List<TGiftBox>();
        public List<long> receivedGiftBoxes = new List<long>();
        public List<string> usedCoupons = new List<string>();
        public bool cpReceived;
        public LANGUAGE_CODE language;
    }

    public class Server
    {
        public const int PageSize = 30;
        public const int MaxNickNameLength = 12;
        public const long WelcomeLeaf = 30;
        public const long CouponLeaf = 50;

        public int initStatus;
        public long latestVersion;
        public string androidLink = "market://details?id=com.is.som";
        public List<string> coupons = new List<string>();
        public STATUS loginStatus = STATUS.SUCCESS;
        public bool cpInstalled;

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private readonly List<PlayerData> players = new List<PlayerData>();
        private static readonly JsonSerializerSettings json = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
        private Thread thread;

        public Server(string url, string dataFile)
        {
            listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            this.dataFile = dataFile;
            if (File.Exists(dataFile))
            {
                players = JsonConvert.DeserializeObject<List<PlayerData>>(File.ReadAllText(dataFile), json);
            }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Packet answer = Answer(Serializer.Deserialize<Packet>(context.Request.InputStream));
                    MemoryStream body = new MemoryStream();
                    Serializer.Serialize(body, answer);
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.OutputStream.Write(body.ToArray());
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Bad request: " + e.Message);
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        private static T Read<T>(Packet request)
        {
            return Extensible.GetValue<T>(request, (int)request.type);
        }

        private static Packet Reply<T>(Packet request, T message)
        {
            Packet answer = new Packet { type = request.type + 1 };
            Extensible.AppendValue(answer, (int)answer.type, message);
            return answer;
        }

        private Packet Answer(Packet request)
        {
            switch (request.type)
            {
                case Packet.Type.INIT:
                    return Reply(request, new InitResult { common = new Common { status = initStatus, latestAndroidVersion = latestVersion, androidLink = androidLink } });
                case Packet.Type.LOGIN:
                    return Reply(request, Login(Read<Login>(request)));
                case Packet.Type.SAVE_ADVENTURE:
                    SaveAdventure adventure = Read<SaveAdventure>(request);
                    return Reply(request, Save(adventure.playerID, adventure.gold, adventure.leaf, p => p.adventure = adventure.adventure));
                case Packet.Type.SAVE_SHOP:
                    SaveShop shop = Read<SaveShop>(request);
                    return Reply(request, Save(shop.playerID, shop.gold, shop.leaf, p => p.shop = shop.shop));
                case Packet.Type.SAVE_GAME:
                    SaveGame game = Read<SaveGame>(request);
                    return Reply(request, Save(game.playerID, game.gold, game.leaf, p => p.basket = game.basket));
                case Packet.Type.SAVE_AD:
                    SaveAd ad = Read<SaveAd>(request);
                    return Reply(request, Save(ad.playerID, ad.gold, ad.leaf, p => p.ad = ad.ad));
                case Packet.Type.RANKING:
                    return Reply(request, Rank(Read<Ranking>(request)));
                case Packet.Type.CP_STATUS:
                    return Reply(request, CrossPromotion(Read<CPStatus>(request)));
                case Packet.Type.NICKNAME_CHANGE:
                    return Reply(request, new NickNameChangeResult { status = ChangeNickName(Read<NickNameChange>(request)) });
                case Packet.Type.ACCOUNT_CHANGE:
                    return Reply(request, new AccountChangeResult { status = ChangeAccount(Read<AccountChange>(request)) });
                case Packet.Type.REQ_COUPON:
                    return Reply(request, new CouponResult { status = UseCoupon(Read<Coupon>(request)) });
                case Packet.Type.REQ_LOAD_GIFT_BOX:
                    return Reply(request, LoadGiftBoxes(Read<LoadGiftBox>(request)));
                case Packet.Type.REQ_GIFT_BOX_REWARD:
                    GiftBoxReward reward = Read<GiftBoxReward>(request);
                    return Reply(request, new GiftBoxRewardResult { status = ReceiveGiftBox(reward), id = reward.id });
                default:
                    throw new InvalidDataException("unknown packet type " + request.type);
            }
        }

        private PlayerData Find(long id)
        {
            return players.Find(p => p.player.id == id);
        }

        private void Write()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            Directory.CreateDirectory(folder);
            File.WriteAllText(dataFile, JsonConvert.SerializeObject(players, Formatting.Indented));
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private void Gift(PlayerData player, long leaf, string localizeKey)
        {
            long id = players.SelectMany(p => p.giftBoxes).Select(g => g.id).DefaultIfEmpty(0).Max() + 1;
            player.giftBoxes.Add(new TGiftBox { id = id, iconType = ICON_TYPE.LEAF, localizeKey = localizeKey, rewardType = ITEM_TYPE.LEAF, rewardAmount = leaf, expiredAt = Now() + 7 * 24 * 3600 });
        }

        private LoginResult Login(Login login)
        {
            if (loginStatus != STATUS.SUCCESS)
            {
                return new LoginResult { status = loginStatus };
            }

            PlayerData player = players.Find(p => login.platformID.Length > 0 && p.player.platformID == login.platformID);
            if (player == null)
            {
                player = new PlayerData();
                player.player.id = players.Select(p => p.player.id).DefaultIfEmpty(0).Max() + 1;
                player.player.platformID = Guid.NewGuid().ToString("N");
                player.player.csCode = player.player.platformID.Substring(0, 8).ToUpperInvariant();
                players.Add(player);
                Gift(player, WelcomeLeaf, "S00194");
            }
            player.language = login.languageCode;
            Write();
            return new LoginResult { status = STATUS.SUCCESS, ad = player.ad, adventure = player.adventure, basket = player.basket, player = player.player, shop = player.shop };
        }

        private SaveResult Save(long id, long gold, long leaf, Action<PlayerData> keep)
        {
            PlayerData player = Find(id);
            if (player == null)
            {
                return new SaveResult { status = STATUS.FAIL };
            }
            player.player.gold = gold;
            player.player.leaf = leaf;
            keep(player);
            Write();
            return new SaveResult { status = STATUS.SUCCESS };
        }

        private RankingResult Rank(Ranking ranking)
        {
            bool wave = ranking.type == RANKING_TYPE.RANKING_TYPE_WAVELEVEL || ranking.type == RANKING_TYPE.RANKING_TYPE_MY_WAVELEVEL;
            List<PlayerData> order = players.OrderByDescending(p => wave ? p.adventure.highestDistance : p.basket.totalMadeSom).ThenBy(p => p.player.id).ToList();
            int first = (Math.Max(ranking.page, 1) - 1) * PageSize;
            if (ranking.type == RANKING_TYPE.RANKING_TYPE_MY_WAVELEVEL || ranking.type == RANKING_TYPE.RANKING_TYPE_MY_MADE_SOM)
            {
                int mine = order.FindIndex(p => p.player.id == ranking.playerID);
                first = mine < 0 ? order.Count : Math.Max(0, mine - PageSize / 2);
            }

            RankingResult result = new RankingResult { type = ranking.type, totalCount = order.Count };
            for (int i = first; i < Math.Min(order.Count, first + PageSize); i++)
            {
                PlayerData p = order[i];
                result.rankList.Add(new TRanking { rank = i + 1, playerID = p.player.id, nickname = p.player.nickName, highestDistance = (long)p.adventure.highestDistance, totalMadeSom = p.basket.totalMadeSom });
            }
            return result;
        }

        private CPStatusResult CrossPromotion(CPStatus status)
        {
            PlayerData player = Find(status.playerID);
            if (!cpInstalled || player == null)
            {
                return new CPStatusResult { cpStatus = CP_STATUS.NOT_INSTALL };
            }
            if (player.cpReceived)
            {
                return new CPStatusResult { cpStatus = CP_STATUS.RECEIVED };
            }
            player.cpReceived = true;
            Write();
            return new CPStatusResult { cpStatus = CP_STATUS.NOT_RECEIVED };
        }

        private STATUS ChangeNickName(NickNameChange change)
        {
            PlayerData player = Find(change.playerID);
            string name = change.nickName.Trim();
            if (player == null || name.Length == 0 || name.Length > MaxNickNameLength || players.Exists(p => p != player && p.player.nickName == name))
            {
                return STATUS.FAIL;
            }
            player.player.nickName = name;
            Write();
            return STATUS.STATUS_SUCCESS;
        }

        private STATUS ChangeAccount(AccountChange change)
        {
            PlayerData player = Find(change.playerID);
            if (players.Exists(p => p != player && p.player.platformID == change.platformID))
            {
                return STATUS.STATUS_FAIL_ACCONT_EXITST;
            }
            if (player == null || change.platformID.Length == 0)
            {
                return STATUS.FAIL;
            }
            player.player.platformID = change.platformID;
            Write();
            return STATUS.STATUS_SUCCESS;
        }

        private STATUS UseCoupon(Coupon coupon)
        {
            PlayerData player = Find(coupon.playerID);
            if (player == null || !coupons.Contains(coupon.couponNo) || player.usedCoupons.Contains(coupon.couponNo))
            {
                return STATUS.FAIL;
            }
            player.usedCoupons.Add(coupon.couponNo);
            Gift(player, CouponLeaf, "S00196");
            Write();
            return STATUS.OK;
        }

        private LoadGiftBoxResult LoadGiftBoxes(LoadGiftBox load)
        {
            LoadGiftBoxResult result = new LoadGiftBoxResult();
            PlayerData player = Find(load.playerID);
            if (player != null)
            {
                result.giftboxes.AddRange(player.giftBoxes.Where(g => !player.receivedGiftBoxes.Contains(g.id) && g.expiredAt > Now()));
            }
            return result;
        }

        private STATUS ReceiveGiftBox(GiftBoxReward reward)
        {
            PlayerData player = Find(reward.playerID);
            if (player == null || !player.giftBoxes.Exists(g => g.id == reward.id && g.expiredAt > Now()) || player.receivedGiftBoxes.Contains(reward.id))
            {
                return STATUS.FAIL;
            }
            player.receivedGiftBoxes.Add(reward.id);
            Write();
            return STATUS.OK;
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static void Main()
        {
            string url = Setting("SOM_SERVER", "http://localhost:5080/");
            Server server = new Server(url, Setting("SOM_SERVER_DATA", Path.Combine(AppContext.BaseDirectory, "players.json")));
            server.initStatus = int.Parse(Setting("SOM_SERVER_STATUS", "0"));
            server.latestVersion = long.Parse(Setting("SOM_LATEST_VERSION", "0"));
            server.coupons.AddRange(Setting("SOM_COUPONS", "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            server.loginStatus = (STATUS)int.Parse(Setting("SOM_LOGIN_STATUS", "0"));
            server.cpInstalled = Setting("SOM_CP_INSTALLED", "0") == "1";
            server.Start();
            Console.WriteLine("Game server listening on " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
