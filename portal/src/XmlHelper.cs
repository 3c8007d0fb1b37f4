/*
 * Reads the portal configuration file QProtel.config, found through the page's MapPath, and uses
 * its QPortel root for three jobs. It checks a login against the QUsers section and stores the
 * account, display name and group list in session. It decides whether the current session may see
 * a page node, based on that node's Users attribute. It walks the Pages tree to build a TreeView
 * menu or to pick the first visible URL. Every entry point reloads the file through GetXmlRoot, so
 * nothing is cached between calls, and the visibility checks rely on the session values that Login
 * writes.
 */
using System;
using System.Web;
using System.Collections;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Collections.Generic;

public class XmlHelper
{
    public static XmlNode XmlFindChild(XmlNode node, string name)
    {
        if (node == null) { return null; }

        return XmlFindChild(node.ChildNodes, name);
    }
    /// <summary>
    /// Returns the first element child whose name matches ignoring case. Text, comment and other
    /// non-element nodes are skipped. A null list or no match gives null.
    /// </summary>
    public static XmlNode XmlFindChild(XmlNodeList nodes, string name)
    {
        if (nodes == null) { return null; }
        name = name.ToLower();
        foreach (XmlNode node in nodes)
        {
            if (node is XmlElement && node.Name.ToLower() == name) { return node; }
        }

        return null;
    }

    /// <summary>
    /// Matches the attribute name ignoring case. A null node, a node with no attributes and a
    /// missing attribute all return an empty string, so callers cannot tell an absent attribute
    /// from an empty one.
    /// </summary>
    public static string XmlGetAttrib(XmlNode node, string name)
    {
        if (node == null) { return string.Empty; }
        if (node.Attributes == null) { return string.Empty; }
        name = name.ToLower();
        foreach (XmlAttribute atr in node.Attributes)
        {
            if (atr.Name.ToLower() == name) { return atr.Value; }
        }

        return string.Empty;
    }

    /// <summary>
    /// Keys use the exact attribute names. A null node gives an empty map.
    /// </summary>
    public static Hashtable XmlAttribToMap(XmlNode node)
    {
        Hashtable map = new Hashtable();
        if (node == null) { return map; }
        foreach (XmlAttribute atr in node.Attributes)
        {
            map[atr.Name] = atr.Value;
        }

        return map;
    }

    /// <summary>
    /// Writes into the caller's map, overwriting entries with the same key. A null node leaves the
    /// map untouched.
    /// </summary>
    public static void XmlAttribToMap(XmlNode node, Hashtable map)
    {
        if (node == null) { return; }
        foreach (XmlAttribute atr in node.Attributes)
        {
            map[atr.Name] = atr.Value;
        }
    }

    public static bool IsLogin(HttpSessionState Session)
    {
        if (Session["QAccount"] == null) { return false; }
        if (string.IsNullOrEmpty(Session["QAccount"].ToString())) { return false; }
        return true;
    }

    /// <summary>
    /// A page node without a Users attribute yields an empty string, which the overload below
    /// treats as visible to any session with an account.
    /// </summary>
    public static bool IsShowPage(HttpSessionState Session, XmlNode pageNode)
    {
        if (Session == null) { return false; }
        string users = XmlHelper.XmlGetAttrib(pageNode, "Users");

        return IsShowPage(Session, users);
    }

    /// <summary>
    /// The checks run in order: no account hides the page; an empty display name or an empty Users
    /// list shows it; otherwise the account, then each group, is searched for. Only ';' separates
    /// names here. Wrapping both sides in ';' stops partial matches. For example, Users "Admin;bob"
    /// becomes ";admin;bob;", which contains ";bob;" for account "BOB" but not ";bo;".
    /// </summary>
    public static bool IsShowPage(HttpSessionState Session, string users)
    {
        if (Session["QAccount"] == null) { return false; }

        if (string.IsNullOrEmpty(Convert.ToString(Session["QUserName"]))) { return true; }
        if (string.IsNullOrEmpty(users)) { return true; }
        string user = Session["QAccount"].ToString();
        users += ";"; users = users.Insert(0, ";"); users = users.ToLower();
        user += ";"; user = user.Insert(0, ";"); user = user.ToLower();
        if (users.IndexOf(user) >= 0) { return true; }

        // The group list is the one Login stored; without it, only the direct account match can
        // grant access.
        List<string> groups = Session["QGrupNames"] as List<string>;
        if (groups == null) { return false; }
        foreach (string group in groups)
        {
            string paddedGroup = group;
            paddedGroup += ";"; paddedGroup = paddedGroup.Insert(0, ";"); paddedGroup = paddedGroup.ToLower();
            if (users.IndexOf(paddedGroup) >= 0) { return true; }
        }

        return false;
    }

    /// <summary>
    /// A fresh id map per call means duplicate-id detection covers only the nodes this one search
    /// visits.
    /// </summary>
    public static string GetFirstURL(Page page)
    {
        Hashtable mapIds = new Hashtable();
        return GetFirstURL(page, mapIds);
    }

    /// <summary>
    /// Throws if Pages is missing or if no visible page anywhere yields a URL.
    /// </summary>
    private static string GetFirstURL(Page page, Hashtable mapIds)
    {
        XmlNode root = GetXmlRoot(page);
        if (root == null) { return string.Empty; }
        XmlNode pages = XmlHelper.XmlFindChild(root, "Pages");
        if (pages == null) { throw new Exception(string.Format("配置文件{0}不对,缺失Pages节点.", __portelxml)); }
        string strUrl = GetFirstURL(page, pages.ChildNodes, mapIds);
        if (string.IsNullOrEmpty(strUrl)) { throw new Exception(string.Format("没有找到合适的起始页,请修改{0}文件.", __portelxml)); }

        return strUrl;
    }

    /// <summary>
    /// Depth-first, pre-order: a node's own URL wins over its children's. A hidden node's whole
    /// subtree is skipped, and the search stops at the first URL found.
    /// </summary>
    private static string GetFirstURL(Page page, XmlNodeList nodes, Hashtable mapIds)
    {
        foreach (XmlNode nodePage in nodes)
        {
            if (XmlHelper.IsShowPage(page.Session, nodePage))
            {
                string url = GetUrlByNode(nodePage, mapIds);
                if (!string.IsNullOrEmpty(url)) { return url; }
                url = GetFirstURL(page, nodePage.ChildNodes, mapIds);
                if (!string.IsNullOrEmpty(url)) { return url; }
            }
        }

        return string.Empty;
    }
    
    /// <summary>
    /// A group's Users attribute may be separated by ';', ',' or spaces. For example, "Ann, Bob"
    /// becomes ";ann;;bob;", which contains ";bob;". Unlike XmlFindChild, the names "Groups" and
    /// "Group" are compared case-sensitively. A group without a Name attribute adds an empty
    /// string.
    /// </summary>
    private static List<string> GetGroups(XmlNode nodeGroups, string user)
    {
        List<string> groups = new List<string>();
        if (nodeGroups == null) { return groups; }
        if (string.IsNullOrEmpty(user)) { return groups; }
        if (nodeGroups.Name != "Groups") { return groups; }
        user = user.ToLower();
        user = user.Insert(0, ";"); user += ";";
        foreach (XmlNode node in nodeGroups.ChildNodes)
        {
            if (node is XmlElement && node.Name == "Group")
            {
                string group = XmlGetAttrib(node, "Name");
                string users = XmlGetAttrib(node, "Users");
                users = users.Replace(",", ";"); users = users.Replace(" ", ";");
                users = users.Insert(0, ";"); users += ";"; users = users.ToLower();
                if (users.IndexOf(user) >= 0) { groups.Add(group); }
            }
        }
        return groups;
    }

    /// <summary>
    /// A path relative to the requesting page, resolved with MapPath on each load.
    /// </summary>
    private static string __portelxml = "QProtel.config";
    /// <summary>
    /// Parses the file from disk on every call. Load and parse errors propagate to the caller, and
    /// a missing QPortel root throws.
    /// </summary>
    public static XmlNode GetXmlRoot(Page page)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(page.MapPath(__portelxml));
        XmlNode root = XmlHelper.XmlFindChild(xmldoc, "QPortel");
        if (root == null) { throw new Exception(string.Format("配置文件{0}不对, 缺失QPortel根节点", __portelxml)); }

        return root;
    }

    /// <summary>
    /// Same as the Page overload, for master pages.
    /// </summary>
    public static XmlNode GetXmlRoot(MasterPage page)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(page.MapPath(__portelxml));
        XmlNode root = XmlHelper.XmlFindChild(xmldoc, "QPortel");
        if (root == null) { throw new Exception(string.Format("配置文件{0}不对, 缺失QPortel根节点", __portelxml)); }

        return root;
    }

    public static XmlNode FindPageNode(Page page, string id)
    {
        XmlNode nodeRoot = GetXmlRoot(page);
        return FindPageNode(nodeRoot, id);
    }

    /// <summary>
    /// Searches depth-first through every element, including non-Page ones. It returns the first
    /// Page whose id equals the given id exactly, case included.
    /// </summary>
    private static XmlNode FindPageNode(XmlNode node, string id)
    {
        if (node == null) { return null; }
        foreach (XmlNode nodePage in node.ChildNodes)
        {
            if (nodePage is XmlElement)
            {
                if (nodePage.Name == "Page" && XmlGetAttrib(nodePage, "id") == id) { return nodePage; }
                XmlNode n = FindPageNode(nodePage, id);
                if (n != null) { return n; }
            }
        }

        return null;
    }
    /// <summary>
    /// A null page leaves the tree unchanged.
    /// </summary>
    public static void BuildLinkTreeView(Page page, TreeView treeView)
    {
        if (page == null) { return; }
        XmlNode root = GetXmlRoot(page);
        BuildLinkTreeView(root, page.Session, treeView);
    }

    public static void BuildLinkTreeView(MasterPage page, TreeView treeView)
    {
        if (page == null) { return; }
        XmlNode root = GetXmlRoot(page);
        BuildLinkTreeView(root, page.Session, treeView);
    }

    /// <summary>
    /// Clears existing nodes first so repeated calls do not duplicate the menu. A logout entry
    /// pointing to QLogout.aspx is appended after the pages only when a display name is in session.
    /// </summary>
    private static void BuildLinkTreeView(XmlNode nodePages, HttpSessionState Session, TreeView treeView)
    {
        if (treeView == null) { return; }
        
        treeView.Nodes.Clear();
        XmlNode pages = XmlHelper.XmlFindChild(nodePages, "Pages");
        if (pages == null) { throw new Exception(string.Format("配置文件{0}不对,缺失Pages节点.", __portelxml)); }
        BuildLinkTreeView(Session, pages.ChildNodes, treeView.Nodes);
        
        TreeNode node = new TreeNode();
        if (!string.IsNullOrEmpty(Convert.ToString(Session["QUserName"])))
        {
            node.Text = "安全退出";
            node.ToolTip = "安全退出";
            node.NavigateUrl = "QLogout.aspx";
            treeView.Nodes.Add(node);
        }
    }

    /// <summary>
    /// The id map is created anew at each level, so a repeated id is reported only between siblings
    /// in one list. Non-Page elements are skipped along with their subtrees.
    /// </summary>
    private static void BuildLinkTreeView(HttpSessionState Session, XmlNodeList xmlNodeList, TreeNodeCollection treeNodes)
    {
        if (xmlNodeList == null) { return; }
        Hashtable mapIds = new Hashtable();
        foreach (XmlNode nodePage in xmlNodeList)
        {
            if (nodePage is XmlElement)
            {
                if (nodePage.Name != "Page") { continue; }
                if (IsShowPage(Session, nodePage) == false) { continue; }
                string url = GetUrlByNode(nodePage, mapIds);
                string text = XmlGetAttrib(nodePage, "Text");
                TreeNode node = new TreeNode();
                node.Text = text;
                // A page without a URL still gets a node, with "#", so its children remain
                // reachable in the tree.
                if (!string.IsNullOrEmpty(url)) { node.NavigateUrl = url; }
                else { node.NavigateUrl = "#"; }
                treeNodes.Add(node);
                BuildLinkTreeView(Session, nodePage.ChildNodes, node.ChildNodes);
                
            }
        }
    }

    /// <summary>
    /// Any element whose name contains "Page" case-sensitively qualifies. The URL source is chosen
    /// by precedence: an explicit Url attribute, then any report attribute giving QReport.aspx?id,
    /// then any input attribute giving QInput.aspx?id, else empty.
    /// </summary>
    private static string GetUrlByNode(XmlNode nodePage, Hashtable mapIds)
    {
        string nodename = nodePage.Name;
        if (nodename.IndexOf("Page") < 0) { return string.Empty; }

        string id = XmlGetAttrib(nodePage, "id");
        if (string.IsNullOrEmpty(id)) { throw new Exception(string.Format("在配置文件{0}中发现Page没有id值.", __portelxml)); }
        // The id is registered before the URL is resolved, so even pages with an explicit Url take
        // part in duplicate detection.
        if (mapIds[id] != null) { throw new Exception(string.Format("在配置文件{0}中发现Page的id值{1}重复.", __portelxml, id)); }
        mapIds[id] = id;
        string url = XmlGetAttrib(nodePage, "Url");
        if (!string.IsNullOrEmpty(url)) { return url; }

        string report = XmlGetAttrib(nodePage, "Report");
        if (string.IsNullOrEmpty(report)) { report = XmlGetAttrib(nodePage, "Xml"); }
        if (string.IsNullOrEmpty(report)) { report = XmlGetAttrib(nodePage, "ReportX"); }
        if (string.IsNullOrEmpty(report)) { report = XmlGetAttrib(nodePage, "QReport"); }
        if (!string.IsNullOrEmpty(report))
        {
            return "QReport.aspx?id=" + id;
        }

        string input = XmlGetAttrib(nodePage, "Input");
        if (string.IsNullOrEmpty(input)) { input = XmlGetAttrib(nodePage, "InputX"); }
        if (string.IsNullOrEmpty(input)) { input = XmlGetAttrib(nodePage, "QInput"); }
        if (!string.IsNullOrEmpty(input))
        {
            return "QInput.aspx?id=" + id;
        }

        return string.Empty;
    }

    /// <summary>
    /// Clearing QAccount first leaves IsLogin false after any failed attempt. The account is
    /// matched ignoring case and the password exactly. The first User with a matching account
    /// decides the result. Returns an empty string on success, otherwise an error message.
    /// </summary>
    public static string Login(Page page, string __account, string __pass)
    {
        page.Session["QAccount"] = null;
        XmlNode root = GetXmlRoot(page);

        XmlNode users = XmlHelper.XmlFindChild(root, "QUsers");
        if(users == null){ throw new Exception(string.Format("配置文件{0}不对,缺失QUsers节点.", __portelxml));}
        XmlNode nodeUsers = XmlHelper.XmlFindChild(users, "Users");
        if (nodeUsers == null) { throw new Exception(string.Format("配置文件{0}不对,缺失Users节点.", __portelxml)); }
        foreach (XmlNode node in nodeUsers)
        {
            if (node is XmlElement)
            {
                if (node.Name != "User") { continue; }
                string account = XmlGetAttrib(node, "Account");
                if (!string.IsNullOrEmpty(account))
                {
                    string password = XmlGetAttrib(node, "Password");
                    string name = XmlGetAttrib(node, "Name");
                    // A User without a Name attribute is shown by its account.
                    if (string.IsNullOrEmpty(name)) { name = account; }
                    if (account.ToLower() == __account.ToLower())
                    {
                        if (password == __pass)
                        {
                            // Groups are looked up with the account as typed; GetGroups lowercases
                            // both sides, so the casing does not matter.
                            List<string> groups = GetGroups(XmlHelper.XmlFindChild(users, "Groups"), __account);
                            page.Session["QGrupNames"] = groups;
                            // The typed account is stored rather than the configured casing;
                            // IsShowPage lowercases before comparing, so both behave the same.
                            page.Session["QAccount"] = __account;
                            page.Session["QUserName"] = name;
                            return string.Empty;
                        }
                        else
                        {
                            return "密码错误.";
                        }
                    }
                }
            }
        }

        return "不存在该帐号.";
    }
}
