// Stand-in for a Trello client's card: the name and Markdown description the feedback form fills in.
namespace Trello
{
    public class TrelloCard
    {
        public string name = string.Empty;
        public string desc = string.Empty;
    }
}
