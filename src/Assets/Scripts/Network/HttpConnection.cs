/*
 * Posts protobuf-encoded som.Packet requests to the game server and passes the decoded replies to
 * GameManager from the frame loop. SendPacket blocks on a synchronous POST, then either queues the
 * answer or raises a failure flag. Update first unlocks the screen for a failure, then publishes
 * each queued answer as a MESSAGE GameEvent. Get creates the one instance on first use and keeps
 * it across scene loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine;

public class HttpConnection : MonoBehaviour
{
    private static HttpConnection instance;
    /// <summary>
    /// Every request shares this client; a reply slower than 10 seconds makes Send throw, which
    /// counts as a failure.
    /// </summary>
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    private Queue<som.Packet> answers = new Queue<som.Packet>();
    private bool failed = false;

    public static HttpConnection Get()
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("HttpConnection");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<HttpConnection>();
        }
        return instance;
    }

    public void SendPacket(som.Packet packet)
    {
        string url = Environment.GetEnvironmentVariable("SOM_SERVER");
        if (string.IsNullOrEmpty(url))
        {
            url = "http://localhost:5080/";
        }

        try
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                throw new HttpRequestException("no network");
            }
            MemoryStream body = new MemoryStream();
            ProtoBuf.Serializer.Serialize(body, packet);
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(body.ToArray());
            using HttpResponseMessage response = client.Send(request);
            response.EnsureSuccessStatusCode();
            using Stream stream = response.Content.ReadAsStream();
            // Listeners see this answer only at the next Update, never inside SendPacket.
            answers.Enqueue(ProtoBuf.Serializer.Deserialize<som.Packet>(stream));
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("{0} failed: {1}", packet.type, e.Message));
            failed = true;
        }
    }

    // A request that failed gets no answer: the screen locked for it is released.
    void Update()
    {
        if (failed)
        {
            failed = false;
            GameManager.Get().UnlockScreen();
        }
        while (answers.Count > 0)
        {
            GameManager.Get().Publish(new GameEvent(GameEventType.MESSAGE, answers.Dequeue()));
        }
    }
}
