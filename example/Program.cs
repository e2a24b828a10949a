/*
 * Drives the game from text: Main builds the scenes, then passes each console line to Run until
 * input ends or Engine.quitCalled is set. Run picks a command by its first word. The wait, down,
 * up and key commands run engine frames, because queued input only takes effect in the next Step.
 * The mouse, call and show commands run no frames.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Reads commands, one a line, until the input ends or the game quits; see README.md.
public static class Program
{
    public static void Main()
    {
        Scenes.Boot();
        string line;
        while (!Engine.quitCalled && (line = Console.ReadLine()) != null) Run(line);
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait" when words.Length == 2 && Number(words[1], out float seconds):
                // The frame count is seconds divided by frameTime, rounded: wait 0.5 gives 30
                // Steps, and wait 0.001 gives none. These are real frames, so at Time.timeScale 0
                // they run but game time stands still.
                for (int i = 0; i < Math.Round(seconds / Engine.frameTime); i++) Engine.Step();
                break;
            case "mouse" when words.Length == 3 && Number(words[1], out float x) && Number(words[2], out float y):
                Engine.SetPointer(x, y);
                break;
            case "down" or "up" when words.Length == 1:
                // The Step below turns the press or release into one frame of GetMouseButtonDown
                // or GetMouseButtonUp.
                Engine.SetButton(words[0] == "down");
                Engine.Step();
                break;
            // TryParse also accepts numbers such as 27, so IsDefined drops any value that names no
            // KeyCode member.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key) && Enum.IsDefined(key):
                Engine.PressKey(key);
                Engine.Step();
                break;
            case "call" when words.Length is 2 or 3:
                Call(words[1], words.Length == 3 ? words[2] : null);
                break;
            case "show" when words.Length == 1:
                Show();
                break;
            default:
                Console.WriteLine("Not a command, or a bad number: " + line);
                break;
        }
    }

    static bool Number(string word, out float value) =>
        float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    // What a UI button or event does: calls the public method on each active object that has the
    // component, with the argument (a number or an object's name) or the method's defaults.
    static void Call(string target, string argument)
    {
        string[] parts = target.Split('.');
        // The type is found by its full name in the assembly that holds MopController, and
        // GetMethod finds only public methods. A target without exactly one dot counts as no
        // method.
        MethodInfo method = parts.Length != 2 ? null : typeof(MopController).Assembly.GetType(parts[0])?.GetMethod(parts[1]);
        if (method == null)
        {
            Console.WriteLine("No such method: " + target);
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] arguments = parameters.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        if (argument != null && parameters.Length > 0)
        {
            // A number goes to a primitive first parameter through Convert, so 2.7 for an int
            // parameter gives 3. Anything else, a number included, is looked up as an object's
            // name.
            if (Number(argument, out float number) && parameters[0].ParameterType.IsPrimitive)
                arguments[0] = Convert.ChangeType(number, parameters[0].ParameterType);
            else arguments[0] = Engine.objects.FirstOrDefault(go => go.name == argument);
            if (arguments[0] == null)
            {
                Console.WriteLine("Not a number or an object in the scene: " + argument);
                return;
            }
        }
        // The type must match exactly, so scripts of a subclass are skipped.
        foreach (Component script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.GetType() == method.DeclaringType))
        {
            try
            {
                object result = method.Invoke(script, arguments);
                if (method.ReturnType != typeof(void)) Console.WriteLine($"{script.name}: {result}");
            }
            catch (Exception e)
            {
                // Invoke wraps the method's own exception, so the inner message is printed and the
                // remaining scripts still get the call.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    static void Show()
    {
        Console.WriteLine($"Scene {SceneManager.GetActiveScene().name}, time scale {Time.timeScale}");
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
        {
            string text = go.GetComponent<TextMeshProUGUI>()?.text;
            Console.WriteLine($"  {go.name} {go.transform.position}" + (text == null ? "" : $" \"{text}\""));
        }
    }
}
