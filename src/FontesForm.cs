/*
 * Builds a WPF palette form whose fields choose the signage type, one of three fonts and the
 * letter height, above a rich text box whose selection three buttons raise, lower or reset. On
 * Inserir, Insert reads the box's runs, checks the input and hands everything to Blocks.insertText
 * as one ProjectClass.Text, or shows the problem in the message line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarsaLix;

namespace IP
{
    /// <summary>
    /// Formulário da paleta: tipo de sinalização, fonte, altura da letra e texto, inserido no desenho com Blocks.insertText.
    /// </summary>
    public class FontesForm : UserControl
    {
        ComboBox typeSignage = new ComboBox { ItemsSource = new[] { "positive", "negative" }, SelectedIndex = 0 };
        ComboBox typeFont = new ComboBox { ItemsSource = new[] { 1, 2, 3 }, SelectedIndex = 0 };
        TextBox fontHeight = new TextBox { Text = "100" };
        RichTextBox text = new RichTextBox { MinHeight = 150 };
        TextBlock message = new TextBlock();

        public FontesForm()
        {
            StackPanel alignments = new StackPanel { Orientation = Orientation.Horizontal };
            alignments.Children.Add(AlignmentButton("Expoente", BaselineAlignment.Superscript));
            alignments.Children.Add(AlignmentButton("Índice", BaselineAlignment.Subscript));
            alignments.Children.Add(AlignmentButton("Normal", BaselineAlignment.Baseline));
            Button insert = new Button { Content = "Inserir" };
            insert.Click += (s, e) => Insert();

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] {
                new Label { Content = "Tipo de sinalização" }, typeSignage,
                new Label { Content = "Fonte" }, typeFont,
                new Label { Content = "Altura da letra" }, fontHeight,
                new Label { Content = "Texto" }, alignments, text, insert, message })
            {
                panel.Children.Add(element);
            }
            Content = panel;
        }

        private Button AlignmentButton(string label, BaselineAlignment alignment)
        {
            Button button = new Button { Content = label };
            // The alignment goes on the selected text, which WPF splits off into runs of their
            // own, so Insert later sees the raised or lowered part as a separate Run.
            button.Click += (s, e) => text.Selection.ApplyPropertyValue(Inline.BaselineAlignmentProperty, alignment);
            return button;
        }

        private void Insert()
        {
            List<ProjectClass.TextInfo> runs = new List<ProjectClass.TextInfo>();
            // Records the text and BaselineAlignment name ("Baseline", "Superscript" or
            // "Subscript") of each Run in document order, with nothing added between paragraphs;
            // "AB" followed by a superscript "2" gives ("AB", "Baseline") and ("2",
            // "Superscript").
            for (TextPointer p = text.Document.ContentStart; p != null; p = p.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (p.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementStart && p.GetAdjacentElement(LogicalDirection.Forward) is Run run)
                {
                    runs.Add(new ProjectClass.TextInfo { Text = run.Text, Baseline = run.BaselineAlignment.ToString() });
                }
            }
            // All is true on an empty list too, so a box with no runs gets the same message as one
            // with only empty runs.
            if (runs.All(run => run.Text.Length == 0))
            {
                message.Text = "Escreva o texto a inserir.";
                return;
            }
            // Parsed with the user's culture, so the decimal separator must be that culture's.
            if (!double.TryParse(fontHeight.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double height))
            {
                message.Text = "A altura da letra não é um número.";
                return;
            }
            message.Text = string.Empty;
            // The casts hold because the lists are the string and int arrays above and each combo
            // box starts with an item selected.
            Blocks.insertText(new ProjectClass.Text
            {
                TypeSignage = (string)typeSignage.SelectedItem,
                TypeFont = (int)typeFont.SelectedItem,
                FontHeight = height,
                TextInfo = runs
            });
        }
    }
}
