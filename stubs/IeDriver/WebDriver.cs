// Stand-in for the maker's IeDriver library and the Internet Explorer engine that it drives,
// which this machine doesn't have (under Mono the WebBrowser control loads nothing). It fetches
// pages over one HTTP session, keeps the current page parsed with HtmlAgilityPack and raises the
// browser's DocumentCompleted through the message loop. The bool flags that IE's driver takes
// (wait, focus and the like) have no counterpart here and are ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;

using HtmlAgilityPack;

namespace IeDriver {
    public class WebDriver {
        private readonly Browser browser;
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        internal HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
        private Uri uPage = null;

        static WebDriver() {
            // Forms and options hold their fields and text as children, as a browser's DOM does.
            HtmlNode.ElementsFlags.Remove("form");
            HtmlNode.ElementsFlags.Remove("option");
        }
        //-----------------------------------------------------------------
        public WebDriver() {
            browser = new Browser(this);
        }
        public WebBrowser GetWebBrowser() {
            return browser;
        }
        //-----------------------------------------------------------------
        // Loads
        public void NavigateToUrl(string sUrl, bool bWait) {
            Load(new HttpRequestMessage(HttpMethod.Get, Resolve(sUrl)));
        }
        public void NavigateToUrl(string sUrl) {
            NavigateToUrl(sUrl, true);
        }
        // There is no script engine: the script text is loaded as a URL.
        public void ExecuteJavaScript(string sScript, bool bWait) {
            NavigateToUrl(sScript, bWait);
        }
        public void ClickLink(string sLink, bool bWait) {
            HtmlNode link = document.DocumentNode.Descendants("a").FirstOrDefault(a => a.Id == sLink)
                ?? document.DocumentNode.Descendants("a").FirstOrDefault(a => Text(a) == sLink);
            if (link == null) {
                throw new ArgumentException("No link '" + sLink + "' on the page");
            }
            Click(link);
        }
        public void ClickButton(string sButton, bool bWait) {
            Click(Find(sButton));
        }
        // A link is followed and a submit button submits its form; other elements do nothing.
        internal void Click(HtmlNode node) {
            string sType = node.GetAttributeValue("type", "").ToLower();
            if (node.Name == "a") {
                NavigateToUrl(HtmlEntity.DeEntitize(node.GetAttributeValue("href", "")));
            } else if ((node.Name == "input" && sType == "submit") || (node.Name == "button" && sType != "button")) {
                Submit(node.Ancestors("form").FirstOrDefault(), node);
            }
        }
        private void Submit(HtmlNode form, HtmlNode button) {
            if (form == null) {
                return;
            }
            List<KeyValuePair<string, string>> alFields = new List<KeyValuePair<string, string>>();
            List<string> alFiles = new List<string>();
            // Every named field is sent, including unchecked checkboxes and radio buttons and
            // disabled fields, whereas IE sends only checked ones and skips disabled fields; a
            // select also sends just one value here even when it allows several.
            foreach (HtmlNode field in form.Descendants().Where(n => n.Name == "input" || n.Name == "select" || n.Name == "textarea")) {
                string sName = field.GetAttributeValue("name", "");
                string sType = field.GetAttributeValue("type", "text").ToLower();
                if (sName == "" || sType == "submit" || sType == "button" || sType == "reset" || sType == "image") {
                    continue;
                }
                if (sType == "file") {
                    alFiles.Add(sName);
                }
                alFields.Add(new KeyValuePair<string, string>(sName, Value(field)));
            }
            if (button.GetAttributeValue("name", "") != "") {
                alFields.Add(new KeyValuePair<string, string>(button.GetAttributeValue("name", ""), button.GetAttributeValue("value", "")));
            }

            Uri uAction = Resolve(HtmlEntity.DeEntitize(form.GetAttributeValue("action", uPage.AbsoluteUri)));
            if (form.GetAttributeValue("method", "get").ToLower() != "post") {
                string sQuery = string.Join("&", alFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
                Load(new HttpRequestMessage(HttpMethod.Get, new UriBuilder(uAction) { Query = sQuery }.Uri));
            } else if (form.GetAttributeValue("enctype", "").ToLower() == "multipart/form-data") {
                MultipartFormDataContent content = new MultipartFormDataContent();
                foreach (KeyValuePair<string, string> field in alFields) {
                    if (alFiles.Contains(field.Key)) {
                        byte[] abData = field.Value == "" ? new byte[0] : File.ReadAllBytes(field.Value);
                        content.Add(new ByteArrayContent(abData), field.Key, Path.GetFileName(field.Value));
                    } else {
                        content.Add(new StringContent(field.Value), field.Key);
                    }
                }
                Load(new HttpRequestMessage(HttpMethod.Post, uAction) { Content = content });
            } else {
                Load(new HttpRequestMessage(HttpMethod.Post, uAction) { Content = new FormUrlEncodedContent(alFields) });
            }
        }
        // Fetches before returning; DocumentCompleted is raised later, from the message loop.
        private void Load(HttpRequestMessage request) {
            string sHtml = null;
            string sAttachment = null;
            byte[] abAttachment = null;
            try {
                HttpResponseMessage response = client.SendAsync(request).Result;
                System.Net.Http.Headers.ContentDispositionHeaderValue disposition = response.Content.Headers.ContentDisposition;
                if (disposition != null && disposition.DispositionType == "attachment") {
                    sAttachment = disposition.FileName.Trim('"');
                    abAttachment = response.Content.ReadAsByteArrayAsync().Result;
                } else {
                    sHtml = response.Content.ReadAsStringAsync().Result;
                    uPage = response.RequestMessage.RequestUri;
                }
            } catch (Exception) {
                // What the proxy in front of the portal answers when the portal can't be reached
                sHtml = "<html><head><title>ERROR: The requested URL could not be retrieved</title></head>" +
                    "<body><h2>ERROR</h2><p>The requested URL could not be retrieved</p><p>" + request.RequestUri + "</p></body></html>";
                uPage = request.RequestUri;
            }
            // An attachment is saved and leaves the page as it was.
            if (sHtml == null) {
                SaveAttachment(sAttachment, abAttachment);
                return;
            }
            document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(sHtml);
            browser.Invalidate();
            Uri uLoaded = uPage;
            SynchronizationContext.Current.Post(delegate {
                if (!browser.IsDisposed) {
                    browser.RaiseDocumentCompleted(uLoaded);
                }
            }, null);
        }
        private void SaveAttachment(string sFileName, byte[] abData) {
            using (SaveFileDialog dialog = new SaveFileDialog()) {
                dialog.Title = "Save As";
                dialog.FileName = sFileName;
                if (dialog.ShowDialog() == DialogResult.OK) {
                    File.WriteAllBytes(dialog.FileName, abData);
                }
            }
        }
        //-----------------------------------------------------------------
        // Page fields
        public void SetEditBoxValue(string sId, string sValue) {
            Find(sId).SetAttributeValue("value", sValue);
        }
        public void SetDropBoxValueAlternate(string sId, string sValue, bool bFireChange) {
            HtmlNode[] options = Find(sId).Descendants("option").ToArray();
            HtmlNode chosen = options.FirstOrDefault(o => OptionValue(o) == sValue || Text(o) == sValue);
            if (chosen == null) {
                throw new ArgumentException("No option '" + sValue + "' in '" + sId + "'");
            }
            foreach (HtmlNode option in options) {
                option.Attributes.Remove("selected");
            }
            chosen.SetAttributeValue("selected", "selected");
        }
        // A file input opens the chooser, as a click on it does in IE, and takes the chosen file.
        public void ClickAndSetEditBox(string sId, string sValue) {
            HtmlNode field = Find(sId);
            if (field.GetAttributeValue("type", "").ToLower() == "file") {
                using (OpenFileDialog dialog = new OpenFileDialog()) {
                    dialog.Title = "Choose File to Upload";
                    if (dialog.ShowDialog() == DialogResult.OK) {
                        field.SetAttributeValue("value", dialog.FileName);
                    }
                }
            } else {
                field.SetAttributeValue("value", sValue);
            }
        }
        //-----------------------------------------------------------------
        // Page reading
        public bool CheckPageForMessage(string sMessage) {
            return Text(document.DocumentNode).Contains(sMessage);
        }
        public bool CheckPageForError(string sError) {
            return CheckPageForMessage(sError);
        }
        public string GetLocationName() {
            HtmlNode title = document.DocumentNode.Descendants("title").FirstOrDefault();
            return title != null ? Text(title) : (uPage == null ? "" : uPage.AbsoluteUri);
        }
        public string GetElementTextById(string sId) {
            return Text(Find(sId));
        }
        public void GetFileNamesAndLinksHref(ArrayList alTypes, Hashtable htLinks) {
            htLinks.Clear();
            foreach (HtmlNode link in document.DocumentNode.Descendants("a")) {
                string sText = Text(link);
                if (alTypes.Cast<object>().Any(t => t.ToString() != "" && sText.EndsWith(t.ToString()))) {
                    htLinks[sText] = Resolve(HtmlEntity.DeEntitize(link.GetAttributeValue("href", ""))).AbsoluteUri;
                }
            }
        }
        //-----------------------------------------------------------------
        internal HtmlNode Find(string sId) {
            HtmlNode node = document.DocumentNode.Descendants().FirstOrDefault(n => n.Id == sId)
                ?? document.DocumentNode.Descendants().FirstOrDefault(n => n.GetAttributeValue("name", null) == sId);
            if (node == null) {
                throw new ArgumentException("No element '" + sId + "' on the page");
            }
            return node;
        }
        internal static string Text(HtmlNode node) {
            return HtmlEntity.DeEntitize(node.InnerText).Trim();
        }
        // What a form sends for a field, and what the page shows in it
        internal static string Value(HtmlNode field) {
            if (field.Name == "select") {
                HtmlNode option = field.Descendants("option").FirstOrDefault(o => o.Attributes["selected"] != null)
                    ?? field.Descendants("option").FirstOrDefault();
                return option == null ? "" : OptionValue(option);
            }
            if (field.Name == "textarea") {
                return Text(field);
            }
            return HtmlEntity.DeEntitize(field.GetAttributeValue("value", ""));
        }
        private static string OptionValue(HtmlNode option) {
            return option.GetAttributeValue("value", Text(option));
        }
        private Uri Resolve(string sUrl) {
            return uPage == null ? new Uri(sUrl) : new Uri(uPage, sUrl);
        }
    }
}
