using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the start: boots a scene, runs frames and carries out the typed
/// commands (frames, key, click, type, slide, send, show, quit).
/// </summary>
public static class Host
{
    private static readonly HashSet<Key> s_Keys = new HashSet<Key>();

    static Host()
    {
        Application.quitting += () => Quit = true;
    }

    /// <summary>True once Application.Quit was called or the quit command typed.</summary>
    public static bool Quit { get; private set; }

    /// <summary>A fresh player with one DualShock gamepad, the build list registered and the scene loaded.</summary>
    public static void Boot(int scene)
    {
        Engine.Reset();
        s_Keys.Clear();
        Quit = false;
        Scenes.Register();
        InputSystem.AddDevice<DualShockGamepad>();
        SceneManager.LoadScene(scene);
        Engine.Step(0f);
        Engine.Step();
    }

    /// <summary>Carries out one command; returns what it prints, if anything.</summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return null;
        }
        string arg = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(arg) && !Quit; i++)
                {
                    Engine.Step();
                }
                return null;
            case "key":
                Key key = arg switch
                {
                    "left" => Key.LeftArrow,
                    "right" => Key.RightArrow,
                    "up" => Key.UpArrow,
                    "down" => Key.DownArrow,
                    _ => Enum.Parse<Key>(arg, true),
                };
                if (rest == "down")
                {
                    s_Keys.Add(key);
                }
                else
                {
                    s_Keys.Remove(key);
                }
                InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState(s_Keys.ToArray()));
                return null;
            case "click":
                Find<Button>(arg).OnSubmit(new BaseEventData(EventSystem.current));
                return null;
            case "type":
                Find<TMP_InputField>(arg).text = rest;
                return null;
            case "slide":
                Find<Slider>(arg).value = float.Parse(rest, CultureInfo.InvariantCulture);
                return null;
            case "send":
                Find<Transform>(arg).gameObject.SendMessage(rest);
                return null;
            case "show":
                return Show();
            case "quit":
                Quit = true;
                return null;
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    /// <summary>The component T of the live object of that name that has one, active objects first.</summary>
    public static T Find<T>(string name) =>
        Engine.AllObjects.Where(o => o.name == name && o.GetComponent<T>() != null).OrderByDescending(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<T>()).FirstOrDefault() ?? throw new ArgumentException("no " + typeof(T).Name + " on an object named " + name);

    /// <summary>The game state and every active object with the state of its components.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        var gamepad = (DualShockGamepad)Gamepad.current;
        text.AppendLine("scene " + SceneManager.GetActiveScene().name
            + (GameManager.Instance != null ? " state " + GameManager.Instance.GetGameState() : "")
            + " timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture)
            + " motors " + gamepad.motorSpeeds + " lightbar " + gamepad.lightBarColor
            + " globalUnscaledTime " + Shader.GetGlobalFloat("globalUnscaledTime").ToString("0.###", CultureInfo.InvariantCulture));
        foreach (GameObject root in Engine.AllObjects.Where(o => o.transform.parent == null && o.activeSelf))
        {
            Append(text, root.transform, 0);
        }
        return text.ToString();
    }

    private static void Append(StringBuilder text, Transform t, int depth)
    {
        text.Append(new string(' ', depth * 2)).Append(t.name).Append(' ').Append(t.position);
        if (t.gameObject.layer != 0)
        {
            text.Append(" layer ").Append(LayerMask.LayerToName(t.gameObject.layer));
        }
        if (Quaternion.Angle(t.rotation, Quaternion.identity) > 0.01f)
        {
            text.Append(" rotation ").Append(t.eulerAngles);
        }
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            text.Append(c switch
            {
                RectTransform r when r.anchorMax.y != 0 => " anchors " + r.anchorMin + "-" + r.anchorMax,
                TextMeshProUGUI tmp => " text \"" + tmp.text + "\" " + tmp.color,
                TMP_InputField field => " input \"" + field.text + "\"",
                Button b => " button" + (b.interactable ? "" : " not-interactable") + (b.enabled ? "" : " disabled"),
                Slider s => " value " + s.value.ToString(CultureInfo.InvariantCulture),
                Camera cam => " camera rect " + cam.rect + " size " + cam.orthographicSize.ToString("0.###", CultureInfo.InvariantCulture),
                CinemachineVirtualCamera v => " lens " + v.m_Lens.OrthographicSize.ToString("0.###", CultureInfo.InvariantCulture),
                Light2D l => " light " + l.intensity.ToString("0.###", CultureInfo.InvariantCulture),
                Rigidbody2D rb => " velocity " + rb.velocity + (rb.isKinematic ? " kinematic" : ""),
                Animator a => " animator " + a,
                ParticleSystem p => " particles " + (p.isPlaying ? "playing" : "stopped"),
                SpriteRenderer sr => (sr.sprite != null ? " sprite " + sr.sprite.name : "") + (sr.flipX ? " flipX" : "") + (sr.enabled ? "" : " hidden")
                    + (sr.material.ToString() != sr.material.name ? " material " + sr.material : ""),
                Image i => " material " + i.material,
                _ => "",
            });
        }
        text.AppendLine();
        foreach (Transform child in Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf))
        {
            Append(text, child, depth + 1);
        }
    }
}
