// Replacement for the X_UniTMX plug-in (own code, written from the game's calls): a tile layer of a
// map, its tile ids (0 where it has no tile) and its properties.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace X_UniTMX
{
    public class Layer
    {
        private readonly int[] _tiles;
        private readonly int _width;

        public string Name { get; private set; }
        public Dictionary<string, string> Properties { get; private set; }

        public Layer(XElement layer, int width)
        {
            _width = width;
            Name = (string)layer.Attribute("name");
            Properties = layer.Elements("properties").Elements("property").ToDictionary(p => (string)p.Attribute("name"), p => (string)p.Attribute("value"));
            _tiles = layer.Element("data").Value.Split(',').Select(t => int.Parse(t.Trim())).ToArray();
        }

        public int GetTile(int x, int y)
        {
            return _tiles[y * _width + x];
        }
    }
}
