using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Singleton that holds the texts of one language, read from Resources/languages/(code) together
/// with that language's conversations. It never reaches for the Session, whose constructor sets it.
/// </summary>
public class TranslationHandler
{
    private static TranslationHandler activeHandler = null;

    /// <summary>
    /// Empty until a language is set.
    /// </summary>
    public string language = string.Empty;

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    public static TranslationHandler getInstance()
    {
        if (activeHandler == null)
        {
            activeHandler = new TranslationHandler();
        }
        return activeHandler;
    }

    public void SetLanguage(string code)
    {
        XElement data = XDocument.Parse(Resources.Load<TextAsset>("languages/" + code).text).Element("data");
        texts = new Dictionary<string, string>();
        foreach (XElement text in data.Element("texts").Elements("text"))
        {
            texts[text.Attribute("key").Value] = text.Value;
        }
        language = code;
        ConversationManager.getInstance().LoadConversations(code);
    }

    /// <summary>
    /// A key that the language does not hold comes back as it is, so a conversation line, which
    /// holds its text rather than a key, shows unchanged.
    /// </summary>
    public static string Translate(string key)
    {
        string text;
        return getInstance().texts.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>
    /// For texts shown with rich text on: the data writes tags in square brackets, "[b]" for "<b>".
    /// </summary>
    public static string TranslateRichText(string key)
    {
        return Translate(key).Replace('[', '<').Replace(']', '>');
    }
}
