/*
 * Places text in model space as one block reference per character, taking the glyph blocks from a
 * drawing embedded in the assembly resources. insertText resets the shared static state, copies
 * the block definitions into the drawing, turns off three layers and asks the user for a start
 * point. It then walks each text run through insertChar, which calls InsertBlocks for each
 * character and CreateGroup for each space-separated word. The static fields carry the pen
 * position and the previous glyph's width, end marker, baseline and code from one call to the
 * next, so these calls only make sense in this order within a single insertText.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace GarsaLix
{
    /// <summary>
    /// All state is static and shared by every call; restartVariables clears what an earlier run
    /// left behind.
    /// </summary>
    internal class Blocks
    {
        /// <summary>
        /// Pen position in drawing units. X advances glyph by glyph, and Y stays at the picked
        /// point, because the superscript lift is added only to each placed glyph.
        /// </summary>
        public static Point3d TextPoint = new Point3d(0, 0, 0);
        /// <summary>
        /// Baseline of the previous glyph. It is empty before the first glyph of a text, which
        /// makes InsertBlocks place that glyph exactly at TextPoint without adding LastWidth.
        /// </summary>
        public static string LastBaseLine = string.Empty;
        /// <summary>
        /// Advance to add before the next glyph, read at full scale from the previous glyph's W
        /// attribute. InsertBlocks halves it when the previous glyph was not on Baseline, and a
        /// space replaces it with LastEndX.
        /// </summary>
        public static double LastWidth = 0;
        /// <summary>
        /// X of the previous glyph's Password_02 marker times blockScale, used as the advance after
        /// a space or before a digit group.
        /// </summary>
        public static double LastEndX = 0;
        /// <summary>
        /// Set by a space so that the next character gets the extra gap in insertChar.
        /// </summary>
        public static bool LastHasSpace = false;
        /// <summary>
        /// While true, the next glyph that has a Password marker pulls TextPoint left by that
        /// marker's X. It is set again after a space and at the start of a digit group.
        /// </summary>
        public static bool GoBack = true;
        /// <summary>
        /// Scale times Height; with a font height of 250, Height is 2.5 and blockScale is 0.714 ×
        /// 2.5 = 1.785.
        /// </summary>
        public static double blockScale = Scale;
        /// <summary>
        /// Font height divided by 100. The space gap, the digit gap and the superscript lift are
        /// all multiples of it.
        /// </summary>
        public static double Height = 1;
        public static string TypeSignage;
        /// <summary>
        /// Font number; the value 3 switches on the digit-group spacing in insertChar and the
        /// segment choice in GetBlockName.
        /// </summary>
        public static int TypeFont;
        /// <summary>
        /// Character code of the previous placed glyph. It starts at 0, so a digit opening the text
        /// counts as the start of a digit group.
        /// </summary>
        public static int LastAscii = 0;
        /// <summary>
        /// Ids of the block references of the current word, handed to CreateGroup when the word
        /// ends.
        /// </summary>
        public static ObjectIdCollection BlocksIds = new ObjectIdCollection();
        /// <summary>
        /// Ids of the word groups created so far, merged into one group at the end of insertText.
        /// </summary>
        public static ObjectIdCollection BlocksGroupsIds = new ObjectIdCollection();
        public const double Scale = 0.714;

        /// <summary>
        /// Puts every shared field back to its starting value, with new empty id collections, so
        /// nothing from an earlier text carries into the next one.
        /// </summary>
        private static void restartVariables()
        {
            TextPoint = new Point3d(0, 0, 0);
            TypeSignage = string.Empty;
            TypeFont = 0;
            LastBaseLine = string.Empty;
            LastWidth = 0;
            LastEndX = 0;
            LastAscii = 0;
            LastHasSpace = false;
            GoBack = true;
            blockScale = Scale;
            Height = 1;
            BlocksIds = new ObjectIdCollection();
            BlocksGroupsIds = new ObjectIdCollection();
        }

        /// <summary>
        /// Order matters here: the scale must be set before any glyph is inserted, and the blocks
        /// must be loaded before InsertBlocks looks them up. If the point prompt is cancelled, the
        /// method returns after loading the blocks and turning off the layers, with nothing
        /// inserted.
        /// </summary>
        public static void insertText(ProjectClass.Text text)
        {
            restartVariables();
            // Example: a FontHeight of 100 gives Height 1 and blockScale 0.714.
            Height = text.FontHeight / 100d;
            blockScale = Scale * Height;
            LoadBlocks();
            layersTurnOff("password");
            layersTurnOff("password_02");
            layersTurnOff("PASSWORD_2");


            TypeSignage = text.TypeSignage;
            TypeFont = text.TypeFont ;

            Balloon balloon = new Balloon();
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            balloon.StatusBarBalloon2lines("Inserir Texto", "Seleccione o ponto onde deseja inserir o texto");
            PromptPointResult pr = ed.GetPoint("\nSeleccione o ponto onde deseja inserir o texto");
            balloon.CloseBarBalloon();
            if (pr.Status == PromptStatus.OK)
            {
                TextPoint = pr.Value;
            }
            else return;
            string groupName = string.Empty;
            // groupName collects the whole text for the final group's name and description, while
            // insertChar groups each word separately.
            foreach (ProjectClass.TextInfo item in text.TextInfo)
            {
                groupName += item.Text;
                insertChar(item);
            }
            // The final group receives entities only when more than one word group was recorded.
            CreateGroup(groupName, true);
			// Resets the pen state once the text is placed.
			TextPoint = new Point3d(0, 0, 0);
			LastWidth = 0;
			LastHasSpace = false;
			GoBack = true;
			


		}

		/// <summary>
		/// Adds a new group to the drawing's group dictionary in its own transaction. With
		/// finalBlock false, the group holds the current word's block references and its id is kept
		/// in BlocksGroupsIds. With finalBlock true, it gathers the entities of every recorded word
		/// group, so each glyph then belongs to two groups. Errors abort the transaction and are
		/// written to the command line.
		/// </summary>
		private static void CreateGroup(string groupName, bool finalBlock)
        {
            Document documento = Application.DocumentManager.MdiActiveDocument;
            Database db = documento.Database;
            Transaction transaction = db.TransactionManager.StartTransaction();
            using (DocumentLock lockDoc = documento.LockDocument())
            using (transaction)
            {
                try
                {
                    DBDictionary groupsDictionary = (DBDictionary)transaction.GetObject(db.GroupDictionaryId, OpenMode.ForRead);

                    // A GUID in N format (32 hex digits) is appended, so inserting the same text
                    // twice does not reuse an existing dictionary key; the plain text goes in the
                    // Description.
                    string groupFinalName = groupName + "_" + Guid.NewGuid().ToString("N");

                    Group newGroup = new Group(groupFinalName, true);
                    newGroup.Description = groupName;

                    groupsDictionary.UpgradeOpen();
                    var groupId = groupsDictionary.SetAt(groupFinalName, newGroup);
                    transaction.AddNewlyCreatedDBObject(newGroup, true);


                    // With zero or one word group, neither branch runs and the final group is
                    // committed with no entities.
                    if (finalBlock && BlocksGroupsIds.Count > 1)
                    {
                        BlockTable bt = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                        foreach (ObjectId item in BlocksGroupsIds)
                        {
                            Group grupo = (Group)transaction.GetObject(item, OpenMode.ForRead);
                            ObjectId[] itens = grupo.GetAllEntityIds();
                            for (int i = 0; i < itens.Length; i++)
                            {
                                newGroup.Append(itens[i]);
                            }
                        }
                    }
                    else if (!finalBlock && BlocksIds.Count > 0)
                    {
                        // A word with no glyphs, such as the gap between two consecutive spaces,
                        // gives an empty group that is not recorded in BlocksGroupsIds.
                        newGroup.InsertAt(0, BlocksIds);
                        BlocksGroupsIds.Add(groupId);
                    }

                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (System.Exception ex)
                {
                    transaction.Abort();
                    documento.Editor.WriteMessage("\nError creating the group " + groupName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Processes one text run character by character, with every character using the run's
        /// Baseline. A space closes the current word: its group is created, BlocksIds is replaced
        /// and the next advance is taken from LastEndX. Every other character is placed by
        /// InsertBlocks, and the characters after the last space form one more word group when the
        /// run ends.
        /// </summary>
        private static void insertChar(ProjectClass.TextInfo text)
        {
            string groupName = string.Empty;
            var allText = text.Text;
            for (int i = 0; i < allText.Length; i++)
            {
                var character = allText[i];
                // The character is appended before the space check, so a word's group name ends
                // with its space, e.g. "AB " for the text "AB CD".
                groupName += character.ToString();
                int asc = character;
                // Gap added after a space: 0.25 × Height going from Baseline to Superscript, and
                // 0.8 × Height in every other case, e.g. 0.8 units with Height 1.
                if (LastHasSpace)
                {
                    if (LastBaseLine == "Baseline" && text.Baseline == "Superscript")
                    {
                        TextPoint = new Point3d(TextPoint.X + (0.25 * Height), TextPoint.Y, TextPoint.Z);
                    }
                    else if (LastBaseLine == "Superscript" && text.Baseline == "Baseline")
                    {
						TextPoint = new Point3d(TextPoint.X + (0.8 * Height), TextPoint.Y, TextPoint.Z);
					}
                    else if ((LastBaseLine == "Subscript" && text.Baseline == "Baseline") || (LastBaseLine == "Baseline" && text.Baseline == "Subscript"))
                    {
                        TextPoint = new Point3d(TextPoint.X + (0.8 * Height), TextPoint.Y, TextPoint.Z);
                    }
                    else
                    {
						TextPoint = new Point3d(TextPoint.X + (0.8 * Height), TextPoint.Y, TextPoint.Z);
					}
                    LastHasSpace=false;
                }
                // In font 3, moving from any other character into codes 45 to 57 (hyphen, period,
                // slash and the digits) sets the advance to LastEndX plus 0.35 × Height and
                // re-enables the left pull. With Height 1 and LastEndX 0.5, the advance is 0.85.
                if (TypeFont == 3 && (LastAscii < 45 || LastAscii > 57) && (asc >= 45 && asc <= 57))
                {
                    LastWidth = LastEndX + (0.35 * Height);
                    GoBack = true;
                }
                if (asc == 32) // caso seja espaço
                {
                    CreateGroup(groupName, false);
                    groupName = string.Empty;
                    BlocksIds = new ObjectIdCollection();
                    LastWidth = LastEndX;
                    GoBack = true;
                    LastHasSpace = true;
				}
                else InsertBlocks(asc, text.Baseline);
            }
            CreateGroup(groupName, false);
            BlocksIds = new ObjectIdCollection();
        }

        /// <summary>
        /// Builds the definition name from TypeSignage, a font segment and a zero-padded code,
        /// joined by underscores. In font 3, every character except the parentheses, slash and
        /// digits takes segment 2 when TypeSignage is positive and segment 1 otherwise; all other
        /// cases use TypeFont itself. Example with TypeSignage positive and TypeFont 3: 'A' (65)
        /// gives positive_3_065 is not used, it gives positive_2_065, while '5' (53) gives
        /// positive_3_053.
        /// </summary>
        private static string GetBlockName(int ascii)
        {
            string tipoSinal = TypeSignage + "_";
            if (TypeFont == 3 && ascii != 40 && ascii != 41 && ascii != 47 && ascii != 48 && ascii != 49 && ascii != 50 && ascii != 51 && ascii != 52 && ascii != 53 && ascii != 54 && ascii != 55 && ascii != 56 && ascii != 57)
            {
                if (TypeSignage == "positive") tipoSinal += "2";
                else tipoSinal += "1";
            }
            else tipoSinal += TypeFont.ToString();
            tipoSinal += "_";
            // Codes below 100 get one leading zero, so 65 becomes 065, while 101 stays 101.
            if (ascii < 100) tipoSinal += ("0" + ascii.ToString());
            else tipoSinal += ascii.ToString();
            return tipoSinal;
        }

        /// <summary>
        /// Places one glyph: it finds the glyph's block definition, reads two marker references
        /// from it, computes the insertion point from the pen state, inserts a scaled block
        /// reference into model space and reads the glyph's width from its W attribute definition.
        /// If the definition is missing, it writes a message and returns without inserting anything
        /// or changing any shared state.
        /// </summary>
        private static void InsertBlocks(int ascii, string baseline)
        {
            var blockName = GetBlockName(ascii);

            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;

            Transaction transaction = acCurDb.TransactionManager.StartTransaction();
            var documento = Application.DocumentManager.MdiActiveDocument;
            using (DocumentLock lockDoc = documento.LockDocument())
            using (transaction)
            {
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = acCurDb.BlockTableId.
                               GetObject(OpenMode.ForRead) as BlockTable;
                if (!acBlkTbl.Has(blockName))
                {
                    documento.Editor.WriteMessage("\nNo block " + blockName + " for the character " + (char)ascii);
                    return;
                }
                // Open the Block definition for read
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acBlkTbl[blockName].
                              GetObject(OpenMode.ForRead) as BlockTableRecord;

                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRecSpace;
                acBlkTblRecSpace = acBlkTbl[BlockTableRecord.ModelSpace].
                                              GetObject(OpenMode.ForWrite) as BlockTableRecord;
                // Nested block references named Password and Password_02 act as position markers
                // inside the glyph definition; only their X coordinate is used.
                RXClass acBlkRefClass = RXObject.GetClass(typeof(BlockReference));
                // Loop through the entities in the block table record
                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    if (acObjId.IsNull || acObjId.IsErased || acObjId.IsEffectivelyErased)
                    {
                        continue;
                    }
                    if (!acObjId.IsValid)
                    {
                        continue;
                    }
                    if (acObjId.ObjectClass == acBlkRefClass)
                    {
                        using (BlockReference marker = transaction.GetObject(acObjId, OpenMode.ForRead) as BlockReference)
                        {
                            if (marker.Name == "Password")
                            {
                                if (GoBack)
                                {
                                    // The left pull is halved for superscript and subscript,
                                    // matching their half-scale insertion. With blockScale 0.714
                                    // and a marker X of 0.2, Baseline moves TextPoint left by
                                    // 0.1428 and Superscript by 0.0714.
                                    TextPoint = new Point3d((baseline == "Superscript" || baseline == "Subscript") ? TextPoint.X - ((marker.Position.X) * blockScale * 0.5) : TextPoint.X - ((marker.Position.X) * blockScale), TextPoint.Y, TextPoint.Z);
                                    GoBack = false;
                                }
                            }
                            else if (marker.Name == "Password_02")
                            {
                                // LastEndX is taken at full scale whatever the baseline.
                                LastEndX = marker.Position.X * blockScale;
                            }
                        }
                    }
                }

                // For X, the first glyph sits at TextPoint; after a Baseline glyph the pen moves
                // by LastWidth, and after a superscript or subscript glyph by half of it, e.g.
                // LastWidth 1.0 gives 0.5. For Y, superscript is lifted 0.5 × Height, while
                // subscript and baseline stay on TextPoint.Y.
                Point3d finalPoint = new Point3d(LastBaseLine == string.Empty ? TextPoint.X : LastBaseLine == "Baseline" ? TextPoint.X + LastWidth : TextPoint.X + (LastWidth * 0.5), baseline == "Superscript" ? TextPoint.Y + (0.5 * Height) : TextPoint.Y, TextPoint.Z);


                // Only X is written back, so the superscript lift never builds up in TextPoint.
                TextPoint = new Point3d(finalPoint.X, TextPoint.Y, TextPoint.Z);

                using (BlockReference acBlkRef = new BlockReference(finalPoint, acBlkTblRec.ObjectId))
                {
                    LastBaseLine = baseline;
                    // Any baseline other than Baseline, Subscript included, is drawn at half
                    // scale.
                    if (baseline != "Baseline") acBlkRef.ScaleFactors = new Scale3d(blockScale * 0.5, blockScale * 0.5, blockScale * 0.5);
                    else acBlkRef.ScaleFactors = new Scale3d(blockScale, blockScale, blockScale);

                    // Add the block reference to the database
                    var blockId = acBlkTblRecSpace.AppendEntity(acBlkRef);

                    BlocksIds.Add(blockId);
                    transaction.AddNewlyCreatedDBObject(acBlkRef, true);

                    foreach (ObjectId id in acBlkTblRec)
                    {
                        Entity entity = (Entity)transaction.GetObject(id, OpenMode.ForRead);
                        if (entity is AttributeDefinition ad)
                        {
                            using (AttributeReference atr = new AttributeReference())
                            {
                                atr.SetAttributeFromBlock(ad, acBlkRef.BlockTransform);
                                if (atr.Tag == "W")
                                {
                                    LastWidth = Convert.ToDouble(atr.TextString) * blockScale;
                                    break;
                                }
                            }
                        }
                    }

                }
                // Spaces and missing glyphs leave this unchanged, so the digit-group test compares
                // against the last placed glyph.
                LastAscii = ascii;
                transaction.Commit();
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Copies every named, non-layout block definition from the embedded drawing into the
        /// current database with DuplicateRecordCloning.Replace, so same-named definitions already
        /// in the drawing are overwritten on each insertText. The source is read into a side
        /// database without a document, from the file written by ExtractFileFromResource. Only
        /// AutoCAD runtime exceptions are caught and reported, and the side database is disposed
        /// afterwards.
        /// </summary>
        private static void LoadBlocks()
        {
            DocumentCollection acDocMgr = Application.DocumentManager;

            // Get the current document and database
            Document acDoc = acDocMgr.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Reference the source drawing database
            Database acSrcDb = new Database(false, true);

            try
            {
                string file = ExtractFileFromResource("_2022_11_15_np");
				Document doc = Application.DocumentManager.MdiActiveDocument;
                using (DocumentLock docLock = doc.LockDocument())
                {
                    // Read the DWG
                    acSrcDb.ReadDwgFile(file,
                                        FileShare.Read,
                                        true,
                                        "");

                    // We need the named block definitions, so just copy
                    // every one that we find in the source drawing
                    ObjectIdCollection acBlkTblIds = new ObjectIdCollection();

                    Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = acSrcDb.TransactionManager;
                    using (Transaction myT = tm.StartTransaction())
                    {
                        // The block table contains our guys
                        BlockTable acBlkTbl;
                        acBlkTbl = (BlockTable)tm.GetObject(acSrcDb.BlockTableId,
                                                             OpenMode.ForRead,
                                                             false);

                        // We only copy the block definitions
                        foreach (ObjectId acObjId in acBlkTbl)
                        {
                            BlockTableRecord btr =
                                (BlockTableRecord)tm.GetObject(acObjId,
                                                               OpenMode.ForRead,
                                                               false);
                            // There are also model and paper space
                            // records which we don't want to bring across
                            if (!btr.IsAnonymous && !btr.IsLayout)
                                acBlkTblIds.Add(acObjId);
                            btr.Dispose();
                        }

                        IdMapping iMap = new IdMapping();
                        acSrcDb.WblockCloneObjects(acBlkTblIds,
                                                   acCurDb.BlockTableId,
                                                   iMap,
                                                   DuplicateRecordCloning.Replace,
                                                   false);

                        myT.Dispose();
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Editor ed = acDocMgr.MdiActiveDocument.Editor;
                ed.WriteMessage("\nError during copy: " + ex.Message);
            }

            // Clean up the database
            acSrcDb.Dispose();
        }

        /// <summary>
        /// Any existing file of that name is deleted first, so each call rewrites it from the
        /// byte-array resource. On any failure, the method writes a message and returns an empty
        /// path.
        /// </summary>
        private static string ExtractFileFromResource(string filename) // converte um ficheiro de resources num ficheiro dwg no temp do AutoCAD
        {
			dynamic preferences = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;
            string templatePath = (string)preferences.Files.TempFilePath // ficheiros temporários
                                 + filename + ".DWG";
            try
            {
                byte[] fileBytes = (byte[])GarsaLix.Properties.Resources.ResourceManager.GetObject(filename); // obter o ficheiro do resources

                if (File.Exists(templatePath)) File.Delete(templatePath);

                using (var fileStream = new FileStream(templatePath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(fileBytes, 0, fileBytes.Length);
                    fileStream.Close();
                }
                return templatePath;
            }
            catch (System.Exception ex)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nError extracting " + filename + ": " + ex.Message);
                return "";
            }
        }


        /// <summary>
        /// Turns the named layer off, creating it first when the drawing lacks it, so entities on
        /// it are hidden either way. For a new layer, IsOff is set after the record is added to the
        /// table and the transaction, and both branches commit.
        /// </summary>
        private static void layersTurnOff(string sLayerName)
        {
            var documento = Application.DocumentManager.MdiActiveDocument;
            using (DocumentLock lockDoc = documento.LockDocument())
            {
                Database acCurDb = documento.Database;
                Transaction transaction = documento.TransactionManager.StartTransaction();
                using (transaction)
                {
                    LayerTable lyrTbl;
                    lyrTbl = transaction.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (lyrTbl.Has(sLayerName) == false)
                    {
                        using (LayerTableRecord lyrTblRec = new LayerTableRecord())
                        {// Assign the layer a name
                            lyrTblRec.Name = sLayerName;
                            // Upgrade the Layer table for write
                            lyrTbl.UpgradeOpen();
                            // Append the new layer to the Layer table and the transaction
                            lyrTbl.Add(lyrTblRec);
                            transaction.AddNewlyCreatedDBObject(lyrTblRec, true);
                            // Do something to the layer
                            lyrTblRec.IsOff = true;
                        }
                    }
                    else
                    {
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = transaction.GetObject(lyrTbl[sLayerName], OpenMode.ForWrite) as LayerTableRecord;
                        acLyrTblRec.IsOff = true;
                    }
                    // Save the new object to the database
                    transaction.Commit();
                }
            }
        }
    }
}
