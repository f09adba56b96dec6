using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using GarsaLix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarsaLix.Tests
{
    public class BlocksTests
    {
        static readonly Database db = Application.DocumentManager.MdiActiveDocument.Database;

        static List<BlockReference> Insert(string point, string signage, int font, params (string Text, string Baseline)[] runs)
        {
            BlockTableRecord modelSpace = (BlockTableRecord)((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            int before = modelSpace.Count();
            Console.SetIn(new StringReader(point + "\n"));
            Blocks.insertText(new ProjectClass.Text
            {
                TypeSignage = signage,
                TypeFont = font,
                FontHeight = 100,
                TextInfo = runs.Select(run => new ProjectClass.TextInfo { Text = run.Text, Baseline = run.Baseline }).ToList()
            });
            // Relies on model space enumerating its entities in the order they were appended.
            return modelSpace.Skip(before).Select(id => (BlockReference)id.GetObject(OpenMode.ForRead)).ToList();
        }

        [Fact]
        public void InsertText_PlacesOneGlyphACharacterGroupsTheWordsAndTurnsTheMarkersOff()
        {
            DBDictionary groups = (DBDictionary)db.GroupDictionaryId.GetObject(OpenMode.ForRead);
            int groupsBefore = groups.Count();
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            List<BlockReference> glyphs = Insert("10,20", "positive", 2, ("AB C", "Baseline"), ("2", "Superscript"));

            // Glyph blocks are named signage_font_code, the code being the character's three-digit
            // code: A is 065 and 2 is 050, and the space gives no block.
            Assert.Equal(new[] { "positive_2_065", "positive_2_066", "positive_2_067", "positive_2_050" }, glyphs.Select(g => g.Name));
            // Left edge at the point, advance width after a letter, right end + 0.8 after a space.
            Assert.Equal(new[] { 9.9286, 10.4284, 11.5854, 12.0852 }, glyphs.Select(g => Math.Round(g.Position.X, 4)));
            // The superscript run sits 0.5 higher and, by the next assertion, at half the scale of
            // the others.
            Assert.Equal(new[] { 20, 20, 20, 20.5 }, glyphs.Select(g => g.Position.Y));
            Assert.Equal(new[] { 0.714, 0.714, 0.714, 0.357 }, glyphs.Select(g => Math.Round(g.ScaleFactors.X, 4)));

            // Only the groups this call added are read, keyed by description: one each for "AB ",
            // "C" and "2", and one for the whole text.
            Dictionary<string, ObjectId[]> created = groups.Skip(groupsBefore).Select(entry => (Group)entry.Value.GetObject(OpenMode.ForRead))
                .ToDictionary(group => group.Description, group => group.GetAllEntityIds());
            ObjectId[] ids = glyphs.Select(g => g.ObjectId).ToArray();
            Assert.Equal(new[] { ids[0], ids[1] }, created["AB "]);
            Assert.Equal(new[] { ids[2] }, created["C"]);
            Assert.Equal(new[] { ids[3] }, created["2"]);
            Assert.Equal(ids, created["AB C2"]);

            LayerTable layers = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            // The layer indexer throws on a missing name, so this also checks that all three
            // layers exist.
            Assert.All(new[] { "password", "password_02", "PASSWORD_2" }, name => Assert.True(((LayerTableRecord)layers[name].GetObject(OpenMode.ForRead)).IsOff));
            Assert.Contains("Inserir Texto: Seleccione o ponto onde deseja inserir o texto", output.ToString());
            Assert.Empty(Application.StatusBar.TrayItems);
        }

        [Fact]
        public void InsertText_PassesOverACharacterWithNoGlyphBlockAndInsertsTheRest()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            List<BlockReference> glyphs = Insert("0,0", "positive", 2, ("AçB", "Baseline"));

            Assert.Equal(new[] { "positive_2_065", "positive_2_066" }, glyphs.Select(g => g.Name));
            // ç, code 231, has no block, and its block name is reported in the output.
            Assert.Contains("positive_2_231", output.ToString());
        }

        [Fact]
        public void InsertText_InsertsNothingAndClosesTheBalloonWhenThePointIsCancelled()
        {
            Assert.Empty(Insert("", "positive", 2, ("AB", "Baseline")));
            Assert.Empty(Application.StatusBar.TrayItems);
        }

        [Theory]
        [InlineData("positive", "positive_2_065")]
        [InlineData("negative", "negative_1_065")]
        public void InsertText_Font3TakesLettersFromAnotherFontAndSpacesTheDigits(string signage, string letter)
        {
            List<BlockReference> glyphs = Insert("0,0", signage, 3, ("A1", "Baseline"));

            // With font 3 the letter comes from font 2 for positive and from font 1 for negative
            // signage, while the digit stays in font 3.
            Assert.Equal(new[] { letter, signage + "_3_049" }, glyphs.Select(g => g.Name));
            // The digit after a letter starts 0.35 past the letter's right end.
            Assert.Equal(-0.0714 + 0.4284 + 0.35, glyphs[1].Position.X - glyphs[0].Position.X, 4);
        }
    }
}
