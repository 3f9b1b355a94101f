// Small working replacement for the JSON node class that the analytics plugin brings (Umeng.JSONNode): Parse reads the
// text for real through System.Text.Json.
using System.Text.Json.Nodes;

namespace Umeng
{
    public class JSONNode
    {
        readonly JsonNode _node;

        JSONNode(JsonNode node) { _node = node; }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }

        public override string ToString()
        {
            return _node == null ? "null" : _node.ToJsonString();
        }
    }
}
