/*
 * Runs an in-game help-center and support-ticket window built from Unity UI prefabs. Four panels
 * (article list, article view, ticket list and ticket view) share one spot, and ChangeToPanel
 * slides the chosen panel in and the current one out, with panelOrder deciding the direction.
 * DisplayHelpCenter initializes the help center once, and its callback builds a tree of category,
 * section and article buttons; the same call fetches tickets as list buttons. Tapping an article
 * converts its HTML body to plain text. Tapping a ticket shows its comments, and sending either
 * creates a ticket or replies to the open one, according to isCreatingNewTicket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ZDKUI : MonoBehaviour
{
    /// <summary>
    /// Service wrapper used for help-center content, for fetching, creating and updating tickets,
    /// and for the user's id that sorts comments by author.
    /// </summary>
    [SerializeField]
    private UnityZDK zdk;
    [SerializeField]
    private Image inputBlocker;
    [SerializeField]
    private GameObject helpCenter;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Button helpCenterButton;
    [SerializeField]
    private Button ticketsButton;
    /// <summary>
    /// Text styles for the two tab buttons: the active tab is given the disabled style and the
    /// other tab the enabled style.
    /// </summary>
    [SerializeField]
    private HCButtonStyle buttonEnabledStyle;
    [SerializeField]
    private HCButtonStyle buttonDisabledStyle;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject hcButtonPrefab;
    [SerializeField]
    private GameObject hcContentPrefab;
    [SerializeField]
    private GameObject hcRulePrefab;
    [SerializeField]
    private GameObject ticketButtonPrefab;

    [Header("Article List")]
    [SerializeField]
    private Transform articleListPanel;
    [SerializeField]
    private Transform articlesParent;
    /// <summary>
    /// When true, category and section buttons show and hide their content containers; article
    /// buttons open the article either way.
    /// </summary>
    [SerializeField]
    private bool canCollapseGroups;
    [SerializeField]
    private HCButtonStyle categoryStyle;
    [SerializeField]
    private HCButtonStyle sectionStyle;
    [SerializeField]
    private HCButtonStyle articleStyle;

    [Header("Article View")]
    [SerializeField]
    private Transform articleViewPanel;
    [SerializeField]
    private Transform articleContent;
    /// <summary>
    /// Pixel offsets for article text. The title sits marginTop below the top, and both text blocks
    /// are inset by marginSide on each side, so with contentWidth 1000 and marginSide 40 each block
    /// is 920 wide.
    /// </summary>
    [SerializeField]
    private int marginTop;
    [SerializeField]
    private int marginSide;
    [SerializeField]
    private Text articleTextPrefab;

    [Header("Ticket List")]
    [SerializeField]
    private Transform ticketListPanel;
    [SerializeField]
    private Transform ticketParent;
    [SerializeField]
    private HCButtonStyle ticketStyle;
    [SerializeField]
    private Button btnNewTicket;

    [Header("Ticket View")]
    [SerializeField]
    private Transform ticketViewPanel;
    [SerializeField]
    private Transform ticketContent;
    /// <summary>
    /// Prefab for one ticket comment; it needs an Image plus children named "Lbl - Author" and "Lbl
    /// - Comment" that carry Text components.
    /// </summary>
    [SerializeField]
    private GameObject ticketComment;
    [SerializeField]
    private HCButtonStyle commentUserStyle;
    [SerializeField]
    private HCButtonStyle commentSupportStyle;
    [SerializeField]
    private InputField ticketInputField;
    [SerializeField]
    private Button ticketBackButton;
    [SerializeField]
    private Button ticketSendButton;

    /// <summary>
    /// Set true by the new-ticket button and false when an existing ticket is opened; it decides
    /// whether sending creates a ticket or updates currentTicketId.
    /// </summary>
    private bool isCreatingNewTicket;
    private float contentWidth;
    /// <summary>
    /// Id of the ticket last opened in the ticket view, used by UpdateTicket when a reply is sent.
    /// </summary>
    private string currentTicketId;

    /// <summary>
    /// Panel on screen. It is updated only when a slide-in finishes, so during a tween it still
    /// names the outgoing panel.
    /// </summary>
    private Transform currentPanel;
    /// <summary>
    /// One content width to the right; its negation is one width to the left, and these two spots
    /// hold the off-screen panels.
    /// </summary>
    private Vector2 offscreenPos;
    /// <summary>
    /// Left-to-right order of the panels; ChangeToPanel compares indexes in this list to pick the
    /// slide direction.
    /// </summary>
    private List<Transform> panelOrder;
    /// <summary>
    /// Cleared while a tween runs, so panel changes requested in the meantime are ignored.
    /// </summary>
    private bool canTweenPanels = true;

    /// <summary>
    /// Filled by PopulateHelpCenterArticles and read by the nested populate methods and by the
    /// article click handlers, which all depend on it having run.
    /// </summary>
    private List<ZDKCategory> categories;
    private List<ZDKSection> sections;
    private List<ZDKArticle> articles;

    private void Awake()
    {
        panelOrder = new List<Transform>()
        {
            articleListPanel,
            articleViewPanel,
            ticketListPanel,
            ticketViewPanel
        };

        // The article list panel's width becomes both the slide distance and the basis for the
        // article text width.
        contentWidth = articleListPanel.GetComponent<RectTransform>().rect.width;
        offscreenPos = new Vector2(contentWidth, 0);
        BindButtons();
    }

    /// <summary>
    /// The help center is initialized only while Initialized is false, with
    /// PopulateHelpCenterArticles as the init callback. Every call refetches tickets and resets the
    /// panels to the article list before toggling visibility, and the close button also goes
    /// through this with show false.
    /// </summary>
    public void DisplayHelpCenter(bool show = true)
    {
        if (!zdk.HelpCenter.Initialized)
        {
            zdk.HelpCenter.Init(PopulateHelpCenterArticles);
        }

        zdk.FetchTicketList(AddTicketToList);
        SetDefaultLayout();
        inputBlocker.gameObject.SetActive(show);
        helpCenter.SetActive(show);
    }

    private void AddTicketToList(ZDKTicket ticket)
    {
        var newTicket = Instantiate(ticketButtonPrefab, ticketParent);
        // Caps the title at 30 characters: a 45-character body gives its first 30, and a
        // 12-character body gives all 12.
        var charLimit = ticket.comments[0].body.Length >= 30 ? 30 : ticket.comments[0].body.Length;
        var ticketTitle = ticket.comments[0].body.Substring(0, charLimit);
        ResetScaleAndName(newTicket, "Btn - " + ticketTitle);
        ApplyButtonStyleAndName(newTicket, ticketTitle, "ticket");

        // Whole hours since the last update, truncated by the int cast. For example, 0.7 hours
        // shows "<1 hr", 1.9 hours shows "1 hr" and 5.2 hours shows "5 hrs".
        var date = (int)(DateTime.Now - ticket.dateUpdated).TotalHours;
        var dateLbl = newTicket.transform.FindChild("Date").GetComponent<Text>();
        if (date == 0)
        {
            dateLbl.text = "<1 hr";
        }
        else if(date == 1)
        {
            dateLbl.text = "1 hr";
        }
        else
        {
            dateLbl.text = date.ToString() + " hrs";
        }

        // Opening an existing ticket clears isCreatingNewTicket, so a later send replies to this
        // ticket.
        newTicket.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowTicketView(ticket);
            isCreatingNewTicket = false;
        });
    }
    private void ShowTicketView(ZDKTicket ticket)
    {
        LoadTicketComments(ticket);
        ChangeToPanel(ticketViewPanel);
        // Stored for the reply path in OnTicketSendButtonClicked.
        currentTicketId = ticket.id;
    }
    /// <summary>
    /// Rebuilds the ticket view. It removes the old comment objects, then adds one per comment,
    /// coloured, labelled and aligned by whether the author is the current user.
    /// </summary>
    private void LoadTicketComments(ZDKTicket ticket)
    {
        // Destroy takes effect at the end of the frame; the layout refresh at the end of this
        // method waits a frame before rebuilding.
        foreach (Transform child in ticketContent)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < ticket.comments.Count; i++)
        {
            var newTicketComment = Instantiate(ticketComment, ticketContent);
            // The user's own comments take commentUserStyle's background and all others take
            // commentSupportStyle's.
            newTicketComment.GetComponent<Image>().color = ticket.comments[i].author_id == zdk.UserZendeskId ? commentUserStyle.bgColor : commentSupportStyle.bgColor;
            ResetScaleAndName(newTicketComment, "Ticket Message " + i);

            var commentAuthor = newTicketComment.transform.FindChild("Lbl - Author").GetComponent<Text>();
            // The author label is hidden on the user's own comments and reads "Support" on
            // everyone else's.
            if (ticket.comments[i].author_id == zdk.UserZendeskId)
            {
                commentAuthor.gameObject.SetActive(false);
            }
            else
            {
                commentAuthor.text = "Support";
                commentAuthor.alignment = ticket.comments[i].author_id != zdk.UserZendeskId ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
            }

            var comment = newTicketComment.transform.FindChild("Lbl - Comment").GetComponent<Text>();
            comment.text = ticket.comments[i].body;
            // Other authors' text is left aligned and the user's text is right aligned.
            comment.alignment = ticket.comments[i].author_id != zdk.UserZendeskId ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
        }

        StartCoroutine(RepositionContentAfterPopulation(ticketContent));
    }

    public void OnTicketBackButonClicked()
    {
        ChangeToPanel(ticketListPanel);
    }

    /// <summary>
    /// Empty input is ignored. Otherwise the text goes out as a new ticket or as a reply, and input
    /// and send are disabled until the callback runs: on failure they are re-enabled with the text
    /// kept, and on success ReactivateInputField clears it.
    /// </summary>
    public void OnTicketSendButtonClicked()
    {
        if (ticketInputField.text.Length == 0)
            return;

        if (isCreatingNewTicket)
        {
            // New tickets get a fixed subject, with the typed text as the body.
            zdk.CreateNewTicket("Mobile App Ticket", ticketInputField.text, (success) =>
            {
                if (!success) { ticketInputField.enabled = true; ticketSendButton.enabled = true; return; }
                ReactivateInputField();
            });
        }
        else
        {
            zdk.UpdateTicket(currentTicketId, ticketInputField.text, (success) =>
            {
                if (!success) { ticketInputField.enabled = true; ticketSendButton.enabled = true; return; }
                ReactivateInputField();
            });
        }

        ticketInputField.enabled = false;
        ticketSendButton.enabled = false;
    }
    /// <summary>
    /// After a successful send, clears and re-enables the input and returns to the ticket list. A
    /// new ticket triggers a fetch that adds list buttons, while a reply triggers a fetch with a
    /// null callback.
    /// </summary>
    private void ReactivateInputField()
    {
        ticketInputField.text = string.Empty;
        ticketInputField.enabled = true;
        ticketSendButton.enabled = true;
        ChangeToPanel(ticketListPanel);

        if (isCreatingNewTicket)
        {
            zdk.FetchTicketList(AddTicketToList);
        }
        else
        {
            zdk.FetchTicketList(null);
        }
    }

    /// <summary>
    /// Builds the article list. Each category gets a button, a rule line in the category rule
    /// colour and a content container, and sections and then articles are nested into those
    /// containers in the same pattern.
    /// </summary>
    private void PopulateHelpCenterArticles()
    {
        categories = zdk.HelpCenter.GetCategories();
        sections = zdk.HelpCenter.GetSections(null);
        articles = zdk.HelpCenter.GetArticles(null);

        for (int i = 0; i < categories.Count; i++)
        {
            var newCategoryButton = Instantiate(hcButtonPrefab, articlesParent);
            ResetScaleAndName(newCategoryButton, "Btn - " + categories[i].name);
            ApplyButtonStyleAndName(newCategoryButton, categories[i].name, "cat");
            
            var ruleLine = Instantiate(hcRulePrefab, articlesParent);
            ruleLine.GetComponent<Image>().color = categoryStyle.ruleColor;
            ResetScaleAndName(ruleLine, "Rule");

            var newCatContent = Instantiate(hcContentPrefab, articlesParent);
            ResetScaleAndName(newCatContent, "Content - " + categories[i].name);

            if (canCollapseGroups)
            {
                // Each listener captures its own container, because newCatContent is declared
                // inside the loop body.
                newCategoryButton.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        newCatContent.SetActive(!newCatContent.activeSelf);
                    });
            }

            PopulateSectionsForCategory(categories[i].id, newCatContent.transform);
        }

        StartCoroutine(RepositionContentAfterPopulation(articlesParent));
    }
    /// <summary>
    /// Scans every section for a matching categoryId, so a section appears only under the category
    /// it names; with no match the container stays empty.
    /// </summary>
    private void PopulateSectionsForCategory(string categoryId, Transform parent)
    {
        for (int i = 0; i < sections.Count; i++)
        {
            if (sections[i].categoryId == categoryId)
            {
                var newSectionButton = Instantiate(hcButtonPrefab, parent);
                ResetScaleAndName(newSectionButton, "Btn - " + sections[i].name);
                ApplyButtonStyleAndName(newSectionButton, sections[i].name, "sec");

                var ruleLine = Instantiate(hcRulePrefab, parent);
                ruleLine.GetComponent<Image>().color = sectionStyle.ruleColor;
                ResetScaleAndName(ruleLine, "Rule");

                var newSecContent = Instantiate(hcContentPrefab, parent);
                ResetScaleAndName(newSecContent, "Content - " + sections[i].name);

                if (canCollapseGroups)
                {
                    newSectionButton.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            newSecContent.SetActive(!newSecContent.activeSelf);
                        });
                }

                PopulateArticlesForSection(sections[i].id, newSecContent.transform);
            }
        }
    }
    /// <summary>
    /// Scans every article for a matching sectionId and nests its button, rule line and container
    /// under the section's container.
    /// </summary>
    private void PopulateArticlesForSection(string sectionId, Transform parent)
    {
        for (int i = 0; i < articles.Count; i++)
        {
            if (articles[i].sectionId == sectionId)
            {
                var newArticleButton = Instantiate(hcButtonPrefab, parent);
                ResetScaleAndName(newArticleButton, "Btn - " + articles[i].articleTitle);
                ApplyButtonStyleAndName(newArticleButton, articles[i].articleName, "art");

                var ruleLine = Instantiate(hcRulePrefab, parent);
                ruleLine.GetComponent<Image>().color = articleStyle.ruleColor;
                ResetScaleAndName(ruleLine, "Rule");

                var newArtContent = Instantiate(hcContentPrefab, parent);
                ResetScaleAndName(newArtContent, "Content - " + articles[i].articleTitle);
                // Copies the index for each iteration. A C# for loop shares one i across all
                // iterations, so capturing i directly would make every button read
                // articles[articles.Count] once the loop has ended.
                var j = i;
                newArticleButton.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        ParseArticleContent(articles[j]);
                        ChangeToPanel(articleViewPanel);
                    });
            }
        }
    }
    /// <summary>
    /// Replaces the article view's children with a title block at font size 56 and one body block
    /// at size 42, which holds the article HTML converted to plain text.
    /// </summary>
    private void ParseArticleContent(ZDKArticle article)
    {
        foreach (Transform child in articleContent)
        {
            Destroy(child.gameObject);
        }

        float currentPosY = -marginTop;
        Text title = Instantiate(articleTextPrefab, articleContent);
        title.transform.localScale = Vector2.one;
        title.GetComponent<RectTransform>().sizeDelta = new Vector2(contentWidth - (marginSide * 2), 0);
        title.GetComponent<RectTransform>().localPosition = new Vector2(marginSide, currentPosY);
        title.text = article.articleTitle;
        title.fontSize = 56;

        string content = article.articleBody;
        // Paragraph ends become newlines, list items get a "- " prefix, and list, underline and
        // emphasis tags are dropped. Line breaks and escaped angle brackets become placeholder
        // words so the tag-stripping regex cannot treat them as tags, and they are restored
        // afterwards. For example, "<p>a &lt;b&gt;</p>" becomes "a LESSTHANbGREATERTHAN\n", passes
        // the regex unchanged and ends as "a <b>\n".
        content = content.Replace("<p>", string.Empty)
            .Replace("</p>", "\n")
            .Replace("<br />", "LINEBREAK")
            .Replace("<ol>", string.Empty)
            .Replace("</ol>", string.Empty)
            .Replace("<ul>", string.Empty)
            .Replace("</ul>", string.Empty)
            .Replace("<li>", "- ")
            .Replace("</li>", string.Empty)
            .Replace("<u>", string.Empty)
            .Replace("</u>", string.Empty)
            .Replace("&gt;", "GREATERTHAN")
            .Replace("&lt;", "LESSTHAN")
            .Replace("<em>", string.Empty)
            .Replace("</em>", string.Empty);
        // Removes every tag not handled above, such as links, and keeps the text between the tags.
        content = StripTagsRegex(content);
        content = content.Replace("LINEBREAK", "\n")
            .Replace("GREATERTHAN", ">")
            .Replace("LESSTHAN", "<");
        // The body block gets the same starting y as the title; the parent's vertical layout group
        // arranges both once the refresh below runs.
        CreateArticleTextBlock(content, currentPosY);

        StartCoroutine(RepositionContentAfterPopulation(articleContent));
    }

    /// <summary>
    /// The lazy ".*?" matches from each "&lt;" to the nearest "&gt;", so "&lt;a
    /// href='x'&gt;link&lt;/a&gt;" becomes "link". Because "." does not match newlines, a tag split
    /// across lines is left in place.
    /// </summary>
    private string StripTagsRegex(string source)
    {
        return Regex.Replace(source, "<.*?>", string.Empty);
    }

    /// <summary>
    /// Builds a body text block with the same inset and width as the title.
    /// </summary>
    private Text CreateArticleTextBlock(string text, float currentPosY)
    {
        Text newTextBlock = Instantiate(articleTextPrefab, articleContent);
        newTextBlock.transform.localScale = Vector2.one;
        newTextBlock.GetComponent<RectTransform>().localPosition = new Vector2(marginSide, currentPosY);
        newTextBlock.GetComponent<RectTransform>().sizeDelta = new Vector2(contentWidth - (marginSide * 2), 0);
        newTextBlock.text = text;
        newTextBlock.fontSize = 42;
        return newTextBlock;
    }
    
    /// <summary>
    /// Forces the parent's VerticalLayoutGroup to lay out again. It waits a frame so that new and
    /// destroyed children have settled, disables the group, waits another frame and re-enables it.
    /// The parent must have a VerticalLayoutGroup; otherwise GetComponent returns null and the
    /// disable throws.
    /// </summary>
    private IEnumerator RepositionContentAfterPopulation(Transform contentParent)
    {
        yield return null;
        var layoutControl = contentParent.GetComponent<VerticalLayoutGroup>();
        layoutControl.enabled = false;
        
        yield return null;
        layoutControl.enabled = true;
    }

    public void OnArticleBackButtonClicked()
    {
        ChangeToPanel(articleListPanel);
    }

    // Utilities
    private void ResetScaleAndName(GameObject target, string name)
    {
        target.transform.localScale = Vector3.one;
        target.name = name;
    }
    /// <summary>
    /// Wires the close, tab and new-ticket buttons; it is called once from Awake, so each listener
    /// is added once.
    /// </summary>
    private void BindButtons()
    {
        closeBtn.onClick.AddListener(() => { DisplayHelpCenter(false); });

        helpCenterButton.onClick.AddListener(() =>
            {
                // Switches only when neither article panel is showing, greying the help-center tab
                // and restoring the tickets tab.
                if (currentPanel != articleListPanel && currentPanel != articleViewPanel)
                {
                    ToggleButtonState(helpCenterButton, false);
                    ToggleButtonState(ticketsButton, true);
                    ChangeToPanel(articleListPanel);
                }
            });
        
        ticketsButton.onClick.AddListener(() =>
            {
                if (currentPanel != ticketListPanel && currentPanel != ticketViewPanel)
                {
                    ToggleButtonState(helpCenterButton, true);
                    ToggleButtonState(ticketsButton, false);
                    ChangeToPanel(ticketListPanel);
                }
            });

        // Clears any comments on display and marks the next send as a new ticket.
        btnNewTicket.onClick.AddListener(() =>
            {
                foreach (Transform child in ticketContent)
                {
                    Destroy(child.gameObject);
                }

                ChangeToPanel(ticketViewPanel);
                isCreatingNewTicket = true;
            });
    }

    /// <summary>
    /// Disabling the Button component blocks clicks, and the child Text takes the matching style's
    /// size and colour.
    /// </summary>
    private void ToggleButtonState(Button button, bool enabled)
    {
        button.enabled = enabled;
        var buttonText = button.GetComponentInChildren<Text>();
        buttonText.fontSize = !enabled ? buttonDisabledStyle.textSize : buttonEnabledStyle.textSize;
        buttonText.color = !enabled ? buttonDisabledStyle.textColor : buttonEnabledStyle.textColor;
    }

    /// <summary>
    /// Puts the article list at the origin and parks the other three panels one width to the right
    /// without tweening, then marks the help-center tab as active.
    /// </summary>
    private void SetDefaultLayout()
    {
        currentPanel = articleListPanel;
        articleListPanel.localPosition = Vector2.zero;
        articleViewPanel.localPosition = offscreenPos;
        ticketListPanel.localPosition = offscreenPos;
        ticketViewPanel.localPosition = offscreenPos;

        ToggleButtonState(helpCenterButton, false);
        ToggleButtonState(ticketsButton, true);
    }

    /// <summary>
    /// Picks a style by type key: "sec", "art" and "ticket" select their own styles, and any other
    /// key, including "cat", falls back to categoryStyle. The object needs an Image and a child
    /// named "Lbl" with a Text.
    /// </summary>
    private void ApplyButtonStyleAndName(GameObject go, string name, string type)
    {
        HCButtonStyle style = categoryStyle;
        if (type == "sec")
        {
            style = sectionStyle;
        }
        else if (type == "art")
        {
            style = articleStyle;
        }
        else if(type == "ticket")
        {
            style = ticketStyle;
        }

        go.GetComponent<Image>().color = style.bgColor;
        var buttonText = go.transform.FindChild("Lbl").GetComponent<Text>();
        buttonText.color = style.textColor;
        buttonText.fontSize = style.textSize;
        buttonText.text = name;
    }

    /// <summary>
    /// Slides panel in and currentPanel out at the same time. From ticketListPanel (index 2) to
    /// articleListPanel (index 0) the target comes earlier, so it starts one width to the left and
    /// the current panel exits one width to the right; a later target does the reverse.
    /// </summary>
    private void ChangeToPanel(Transform panel)
    {
        var movingRight = panelOrder.IndexOf(panel) < panelOrder.IndexOf(currentPanel);
        StartCoroutine(TweenPanelCR(panel, movingRight ? -offscreenPos : offscreenPos, Vector2.zero));
        StartCoroutine(TweenPanelCR(currentPanel, Vector2.zero, movingRight ? offscreenPos : -offscreenPos));
    }
    /// <summary>
    /// Both coroutines from ChangeToPanel pass the canTweenPanels check in the same frame, before
    /// either clears it. After a one-frame wait the flag stays false while they run, so a request
    /// made mid-slide breaks out at once.
    /// </summary>
    private IEnumerator TweenPanelCR(Transform panel, Vector2 startPos, Vector2 endPos)
    {
        if (!canTweenPanels)
            yield break;

        yield return null;
        canTweenPanels = false;
        panel.localPosition = startPos;
        while (Mathf.Abs(panel.localPosition.x - endPos.x) > 0.1f)
        {
            // Each frame covers a deltaTime×10 share of the remaining distance, about a sixth at
            // 60 frames per second, so the motion eases out; the loop ends once x is within 0.1 of
            // the target.
            panel.localPosition = Vector2.Lerp(panel.localPosition, endPos, Time.deltaTime * 10.0f);
            yield return null;
        }

        // Only the incoming tween, whose end is the origin, records its panel as current.
        if (endPos == Vector2.zero)
        {
            currentPanel = panel;
        }
        canTweenPanels = true;
    }
}

/// <summary>
/// Colours and text size for one kind of button. ruleColor colours the rule line placed under
/// category, section and article buttons, and bgColor also colours ticket comment backgrounds.
/// </summary>
[System.Serializable]
public class HCButtonStyle
{
    public Color bgColor;
    public Color ruleColor;
    public Color textColor;
    public int textSize;
}
