/*
 * Plain data classes nested in ProjectClass: a Text carries a signage type string, a font type
 * number, a font height and a list of TextInfo entries, each pairing a text with a baseline
 * string.
 */
using System.Collections.Generic;

namespace GarsaLix
{
    /// <summary>
    /// ClaseProyecto
    /// </summary>
    class ProjectClass
    {
        public ProjectClass()
        {

        }

    public class Text
    {
        public string TypeSignage { get; set; }
        public int TypeFont { get; set; }
        public double FontHeight { get; set; }
        public List<TextInfo> TextInfo { get; set; }
    }

    public class TextInfo
    {
        public string Text { get; set; }
        public string Baseline { get; set; }
    }
  }
}
