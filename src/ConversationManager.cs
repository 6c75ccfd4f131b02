/*
 * Loads dialogue scripts from an XML text resource into two symmetric tables of ally pairs, one
 * for plot and one for banter, and serves conversations from them. LoadConversations builds both
 * tables and hands each pair's XML block to ReadConversations, which turns every phrase into a
 * ConversationLine and groups the lines into Conversation objects inside a
 * ConversationProgression. Plot lookups take a stage index into a pair's progression, and banter
 * lookups pick one conversation at random. The lookups index tables that exist only after
 * LoadConversations has run.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;


public class ConversationManager
{
    /// <summary>
    /// One spoken line. When read from XML, header holds the speaker name derived from the
    /// portrait, language_key holds the phrase element's text, and bgType stays None.
    /// </summary>
    public struct ConversationLine
    {
        public string header;
        public string portrait_name;
        public string language_key;
        public DialogBox.ActiveBgType bgType;

        public ConversationLine(string _header, string _portrait_name, string _key, DialogBox.ActiveBgType dType = DialogBox.ActiveBgType.None)
        {
            this.header = _header;
            this.portrait_name = _portrait_name;
            this.language_key = _key;
            this.bgType = dType;
        }
    }

    public delegate void PostConvoCallback();
    /// <summary>
    /// A sequence of lines shown together. ReadConversations builds these with the constructor
    /// defaults, so loaded conversations have slowDown false, no postCallback and semiTransparent
    /// true.
    /// </summary>
    public class Conversation
    {
        public List<ConversationLine> lines;
        public bool slowDown;
        public PostConvoCallback postCallback;
        public bool semiTransparent = true;


        public Conversation(ConversationLine[] contents, bool _slowDown = false, PostConvoCallback _postcallback = null, bool _semiTransparent = true)
        {
            // A null contents array yields an empty list that Add can fill, which is how
            // ReadConversations starts each conversation.
            lines = new List<ConversationLine>();
            if (contents != null)
            {
                lines.AddRange(contents);
            }
            semiTransparent = _semiTransparent;
            slowDown = _slowDown;
            postCallback = _postcallback;
        }

        public void Add(ConversationLine line)
        {
            lines.Add(line);
        }
    }

    /// <summary>
    /// Ordered conversations for one ally pair; plot lookups treat the list index as the
    /// relationship stage.
    /// </summary>
    public class ConversationProgression
    {
        public List<Conversation> conversations;

        public ConversationProgression()
        {
            conversations = new List<Conversation>();
        }
    }

    public ConversationProgression[][] plotConversations;
    private ConversationProgression[][] banterConversations;

    private static ConversationManager activeHandler = null;

    public ConversationManager()
    {
    }

    /// <summary>
    /// Creates the shared instance on first call; its tables stay null until LoadConversations runs
    /// on it.
    /// </summary>
    public static ConversationManager getInstance()
    {
        if (activeHandler == null)
        {
            activeHandler = new ConversationManager();
        }
        return activeHandler;
    }

    public void ReadConversations(XElement conversationList, ref ConversationProgression progression)
    {
        // Descendants matches conversation elements at any depth, and each becomes one
        // Conversation appended in document order.
        foreach (XElement conv_import in conversationList.Descendants("conversation"))
        {
            Conversation lines = new Conversation(null);

            foreach (XElement phrase in conv_import.Descendants("phrase"))
            {
                // A phrase without a portrait attribute makes Attribute return null, and this line
                // then throws.
                string portrait = phrase.Attribute("portrait").Value;
                string key = phrase.Value;

                lines.Add(new ConversationLine(AllyDescriptor.getNameFromPortrait(portrait), portrait, key));
            }

            progression.conversations.Add(lines);
        }
    }

    /// <summary>
    /// Rebuilds both tables from scratch, so any earlier load is discarded. A pair missing from a
    /// section stays null in its table.
    /// </summary>
    public void LoadConversations(string file)
    {
        plotConversations = new ConversationProgression[(int)AllyDescriptor.AType.AMOUNT][];
        banterConversations = new ConversationProgression[(int)AllyDescriptor.AType.AMOUNT][];
        for (int i = 0; i < (int)AllyDescriptor.AType.AMOUNT; i++)
        {
            plotConversations[i] = new ConversationProgression[(int)AllyDescriptor.AType.AMOUNT];
            banterConversations[i] = new ConversationProgression[(int)AllyDescriptor.AType.AMOUNT];
        }

        // Resources.Load returns null when no TextAsset exists at this path, and reading text then
        // throws.
        TextAsset textFile = Resources.Load<TextAsset>("languages/" + file);
        string convoText = textFile.text;

        XDocument conversations = XDocument.Parse(convoText);
        Type type_AType = typeof(AllyDescriptor.AType);

        if (conversations != null)
        {
            XElement convBase = conversations.Element("data");

            // Banter is read the same way as the plot, into its own table.
            foreach (string section in new string[] { "plot", "banter" })
            {
                ConversationProgression[][] table = (section == "plot") ? plotConversations : banterConversations;
                XElement sectionBase = convBase.Element(section);
                foreach (XElement conv_import in sectionBase.Descendants("conversations"))
                {
                    // Enum.Parse needs each attribute to name an AType member exactly, matching
                    // case; otherwise it throws and loading stops.
                    AllyDescriptor.AType ally1 = (AllyDescriptor.AType)(Enum.Parse(type_AType, conv_import.Attribute("ally1").Value));
                    AllyDescriptor.AType ally2 = (AllyDescriptor.AType)(Enum.Parse(type_AType, conv_import.Attribute("ally2").Value));

                    ConversationProgression convo = new ConversationProgression();
                    ReadConversations(conv_import, ref convo);

                    // The same progression object is stored under both orderings, so lookups do
                    // not depend on argument order. A pair listed twice in one section keeps the
                    // later entry.
                    table[(int)ally1][(int)ally2] = convo;
                    table[(int)ally2][(int)ally1] = convo;
                }
            }
        }
    }

    public Conversation getCharProgressionConversation(AllyDescriptor.AType a1, AllyDescriptor.AType a2, int stage)
    {
        // A stage at or past the count yields null. With three conversations, stages 0 to 2 return
        // one and stage 3 returns null.
        return (plotConversations[(int)a1][(int)a2].conversations.Count > stage) ? plotConversations[(int)a1][(int)a2].conversations[stage] : null;
    }

    public int getMaxConversationLevel(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        // Returns 0 for a pair with no plot entry, so callers can check this before asking for a
        // stage.
        return (plotConversations[(int)a1][(int)a2] != null) ? plotConversations[(int)a1][(int)a2].conversations.Count : 0;
    }

    public Conversation getCharacterBanter(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
    {
        if (banterConversations[(int)a1][(int)a2] != null)
        {
            // Random.Range with ints excludes the upper bound, so every conversation can be picked.
            int count = banterConversations[(int)a1][(int)a2].conversations.Count;
            return banterConversations[(int)a1][(int)a2].conversations[UnityEngine.Random.Range(0, count)];
        }
        else
        {
            return null;
        }
    }

    public int getCharacterTotalPhraseAmount(AllyDescriptor.AType character)
    {
        int count = 0;
        // Each pair is stored in both rows, so scanning this one row counts each partner's plot
        // conversations once.
        for (int i = 0; i < plotConversations[(int)character].Length; i++)
        {
            if (plotConversations[(int)character][i] != null && plotConversations[(int)character][i].conversations != null)
            {
                count += plotConversations[(int)character][i].conversations.Count;
            }
        }

        return count;
    }
}
