// Stand-in for the game's leaderboard server, in memory:
//   GET /ld49/index.php?name=N&score=S[&id=K]  stores the score (updating entry K when it exists)
//                                              and answers the entry's id;
//   GET /ld49/index.php                        answers the top ten, one "name score" a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class ScoreServer
{
    private readonly HttpListener m_Listener = new HttpListener();
    private readonly List<(int id, string name, int score)> m_Entries = new List<(int, string, int)>();

    /// <summary>Starts answering on 127.0.0.1 at the given port.</summary>
    public ScoreServer(int port)
    {
        m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/ld49/");
        m_Listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5049;
        new ScoreServer(port);
        Console.WriteLine("score server on http://127.0.0.1:" + port + "/ld49/index.php");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    private async Task Serve()
    {
        while (m_Listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await m_Listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["name"], context.Request.QueryString["score"], context.Request.QueryString["id"]));
            context.Response.ContentType = "text/plain";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    private string Answer(string name, string score, string id)
    {
        lock (m_Entries)
        {
            if (name == null || !int.TryParse(score, out int points))
            {
                return string.Concat(m_Entries.OrderByDescending(e => e.score).Take(10).Select(e => e.name + " " + e.score + "\n"));
            }
            int index = int.TryParse(id, out int key) ? m_Entries.FindIndex(e => e.id == key) : -1;
            if (index < 0)
            {
                key = m_Entries.Count == 0 ? 1 : m_Entries.Max(e => e.id) + 1;
                m_Entries.Add((key, name, points));
            }
            else
            {
                m_Entries[index] = (key, name, points);
            }
            return key.ToString();
        }
    }
}
