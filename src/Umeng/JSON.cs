/*
 * Static entry point that hands a JSON string straight to JSONNode.Parse and returns the resulting
 * node.
 */
namespace Umeng
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
