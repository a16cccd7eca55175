// Replacement for the X_UniTMX plug-in (own code, written from the game's calls): a Tiled map, read
// from a level file (.tmx: XML with CSV layer data), and the board cells the game sets on it.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace X_UniTMX
{
    public class Map
    {
        private readonly List<Layer> _layers = new List<Layer>();
        private readonly Cell[,] _cells;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public GameObject MapObject { get; private set; }

        /// <summary>The map of the level file; MapObject is named after it.</summary>
        public Map(TextAsset file)
        {
            XElement map = XDocument.Parse(file.text).Root;
            Width = (int)map.Attribute("width");
            Height = (int)map.Attribute("height");
            foreach (XElement layer in map.Elements("layer"))
            {
                _layers.Add(new Layer(layer, Width));
            }
            _cells = new Cell[Width, Height];
            MapObject = new GameObject(file.name);
        }

        public Layer GetLayer(string name)
        {
            return _layers.Find(l => l.Name == name);
        }

        public void SetCell(Cell cell)
        {
            _cells[cell.BoardPos.x, cell.BoardPos.y] = cell;
        }

        public Cell GetCell(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height ? _cells[x, y] : null;
        }

        public Cell GetCell(BoardPos pos)
        {
            return GetCell(pos.x, pos.y);
        }
    }
}
