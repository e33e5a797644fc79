// Stand-in for Internet Explorer's rendering in the WebBrowser control: a plain drawing of the
// page that WebDriver holds. An element whose style gives left, top, width and height in px is
// drawn in that box, and a real mouse click inside the box clicks it; the rest of the page's
// text is drawn as lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using HtmlAgilityPack;

namespace IeDriver {
    public class Browser : WebBrowser {
        private readonly WebDriver driver;

        public Browser(WebDriver driverIn) {
            driver = driverIn;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }
        internal void RaiseDocumentCompleted(Uri uPage) {
            OnDocumentCompleted(new WebBrowserDocumentCompletedEventArgs(uPage));
        }
        //-----------------------------------------------------------------
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            Dictionary<HtmlNode, Rectangle> htPlaced = Placed();
            int iY = 8;
            foreach (HtmlNode text in driver.document.DocumentNode.Descendants("#text")) {
                string sText = WebDriver.Text(text);
                if (sText != "" && !text.Ancestors().Any(a => a.Name == "title" || a.Name == "script" || a.Name == "style" || htPlaced.ContainsKey(a))) {
                    g.DrawString(sText, Font, Brushes.Black, 8, iY);
                    iY += Font.Height + 4;
                }
            }
            foreach (KeyValuePair<HtmlNode, Rectangle> placed in htPlaced) {
                HtmlNode node = placed.Key;
                string sType = node.GetAttributeValue("type", "").ToLower();
                string sLabel = node.Name == "input" || node.Name == "select" ? WebDriver.Value(node) : WebDriver.Text(node);
                if (sType == "password") {
                    sLabel = new string('*', sLabel.Length);
                }
                if (node.Name == "input" || node.Name == "select" || node.Name == "button") {
                    g.FillRectangle(sType == "submit" || node.Name == "button" ? Brushes.LightGray : Brushes.White, placed.Value);
                    g.DrawRectangle(Pens.DimGray, placed.Value);
                }
                g.DrawString(sLabel, Font, node.Name == "a" ? Brushes.Blue : Brushes.Black, placed.Value.X + 3, placed.Value.Y + 3);
            }
        }
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            foreach (KeyValuePair<HtmlNode, Rectangle> placed in Placed()) {
                if (placed.Value.Contains(e.Location)) {
                    driver.Click(placed.Key);
                    return;
                }
            }
        }
        //-----------------------------------------------------------------
        // The page's elements that their style places
        private Dictionary<HtmlNode, Rectangle> Placed() {
            Dictionary<HtmlNode, Rectangle> htPlaced = new Dictionary<HtmlNode, Rectangle>();
            foreach (HtmlNode node in driver.document.DocumentNode.Descendants()) {
                Rectangle box = Box(node);
                if (box != Rectangle.Empty) {
                    htPlaced[node] = box;
                }
            }
            return htPlaced;
        }
        private static Rectangle Box(HtmlNode node) {
            Dictionary<string, int> htBox = new Dictionary<string, int>();
            foreach (Match m in Regex.Matches(node.GetAttributeValue("style", ""), @"(left|top|width|height)\s*:\s*(\d+)px")) {
                htBox[m.Groups[1].Value] = int.Parse(m.Groups[2].Value);
            }
            // An element is placed only when its style gives all four of left, top, width and
            // height in px; a percentage or a missing side leaves it without a box, whereas IE
            // lays out every element whatever its style.
            if (htBox.Count < 4) {
                return Rectangle.Empty;
            }
            return new Rectangle(htBox["left"], htBox["top"], htBox["width"], htBox["height"]);
        }
    }
}
