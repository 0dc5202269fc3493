// Stand-in for a Trello client's sender (no network): files each card as a Markdown file in a local board folder, Trello/<list>/ under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Trello
{
    public class TrelloSend : MonoBehaviour
    {
        /// <summary>A card that was sent: its list, label and the file it was filed as.</summary>
        public class SentCard
        {
            public TrelloCard card;
            public string listName, labelName, path;
        }

        public static string BoardFolder { get { return Path.Combine(Application.persistentDataPath, "Trello"); } }

        public readonly List<SentCard> sentCards = new List<SentCard>();

        /// <summary>Writes the card to Trello/&lt;list&gt;/&lt;n&gt;-&lt;name&gt;.md and gives the file's path.</summary>
        public string SendNewCard(TrelloCard card, string listName, string labelName)
        {
            string folder = Path.Combine(BoardFolder, Safe(listName, "List"));
            Directory.CreateDirectory(folder);
            int n = Directory.GetFiles(folder, "*.md").Length + 1;
            string path = Path.Combine(folder, n + "-" + Safe(card.name, "Card") + ".md");
            var text = new StringBuilder("# ").Append(card.name).Append('\n');
            if (!string.IsNullOrEmpty(labelName)) text.Append("\nLabel: ").Append(labelName).Append('\n');
            text.Append('\n').Append(card.desc).Append('\n');
            File.WriteAllText(path, text.ToString());
            sentCards.Add(new SentCard { card = card, listName = listName, labelName = labelName, path = path });
            Debug.Log("Trello card \"" + card.name + "\" filed in list " + listName + ": " + path);
            return path;
        }

        /// <summary>A file-name-safe form of a name: letters and digits kept, the rest as '-', at most 40 characters.</summary>
        static string Safe(string name, string fallback)
        {
            var s = new StringBuilder();
            foreach (char c in (name ?? string.Empty).Trim())
                if (s.Length < 40) s.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '-');
            string r = s.ToString().Trim('-');
            return r.Length == 0 ? fallback : r;
        }
    }
}
