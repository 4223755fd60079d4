using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the engine: builds the room, reads one typed command a line, delivers it as
/// the engine would, runs frames and prints a short status after each command.
/// </summary>
public static class Program
{
    const float Frame = 1f / 60f;

    public static void Main()
    {
        SceneBuilder.Start();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            int frames = 1;
            try { frames = Run(words); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
            {
                EngineHost.RunFrame(Frame);
                if (frames > 1) Thread.Sleep((int)(Frame * 1000));
            }
            Console.WriteLine(SceneBuilder.Status());
        }
    }

    /// <summary>Delivers one command; returns how many frames to run after it.</summary>
    static int Run(string[] w)
    {
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "move": SceneBuilder.Send("Move", new Vector2(F(1), F(2))); return 1;
            case "press": SceneBuilder.Send(w[1], 1f); return 1;
            case "release": SceneBuilder.Send(w[1], 0f); return 1;
            case "key":
                var key = Enum.Parse<KeyCode>(w[1], true);
                Input.SetKey(key, true);
                EngineHost.RunFrame(Frame);
                Input.SetKey(key, false);
                return 1;
            case "wait": return Math.Max(1, int.Parse(w[1]));
            case "status": return 1;
            case "load": SceneManager.LoadScene(w[1]); return 1;
            default: Console.WriteLine("commands: move X Y | press A | release A | key K | wait N | status | load SCENE | quit"); return 1;
        }
    }
}
