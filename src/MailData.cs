/*
 * Builds mail records from server JSON tokens. MailData reads the id, an optional sender, the
 * message, flags, creation and expiry times and an optional reward item, while MailSender reads
 * the sender's player and hero fields. The localized property then turns the stored message into
 * display text through the localization table.
 */
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;

public class MailSender
{
    public int player_id;
    public int hero_guid;
    public string player_name = string.Empty;
    public string hero_name = string.Empty;

    /// <summary>
    /// Only player_id, hero_guid and hero_name are read from the token.
    /// </summary>
    public MailSender(JToken data)
    {
        player_id = data["player_id"].Value<int>();
        hero_guid = data["hero_guid"].Value<int>();  //Hero id who sent us the mail
        hero_name = data["hero_name"].Value<string>();
    }
}

public class MailData
{
    public long mail_id;
    public MailSender sender;
    public string sender_hero_name;
    public string message;
    public bool consumed;
    public System.DateTime created;
    public System.DateTime expires;
    public ItemsDB.RewardItemInfo item;

    public MailData(JToken data)
    {
        mail_id = data["mail_id"].Value<long>();    //Unique id in data base
        // A missing or JSON-null sender leaves sender null, so callers must handle mail without a
        // sender.
        if (data["sender"] != null && data["sender"].Type != JTokenType.Null)
        {
            sender = new MailSender(data["sender"]);
        }
        message = data["message"].Value<string>();  //Localization messages have UI_ prefix
        consumed = data["consumed"].Value<bool>();
        string created_str = data["created"].Value<string>();
        created = System.DateTime.Parse(created_str);  //When mail was created
        string expires_str = data["expires"].Value<string>();
        // With no expiry string, expires keeps default(DateTime).
        if (expires_str != null)
        {
            expires = System.DateTime.Parse(expires_str);   //When mail will be deleted
        }
        var dataItem = data["item"];
        // The reward item is optional and item stays null without it; Rarity arrives as an integer
        // and is cast to the enum.
        if (dataItem != null && dataItem.Type != JTokenType.Null)
        {
            string itemId = dataItem["ItemId"].Value<string>();
            int count = dataItem["Count"].Value<int>();
            ItemsDB.Rarity rarity = (ItemsDB.Rarity)dataItem["Rarity"].Value<int>();
            item = new ItemsDB.RewardItemInfo()
            {
                ItemId = itemId,
                Count = count,
                Rarity = rarity,
            };
        }
    }

    //Message may contain a localization key and values to show, separated by '|'
    public string localized
    {
        get
        {
            // Any exception, including Split on a null message or a format string with more
            // placeholders than values, is caught below and replaced by the error text.
            try
            {
                var args = message.Split('|');
                if (args.Length > 1)
                {
                    // The first part is the format string and is localized if it is a known key;
                    // for example "UI_X|5" yields the localized UI_X text with {0} replaced by
                    // "5".
                    var item0 = args[0];
                    if (CymeVik.Localization.AllLocalizedStrings.ContainsKey(item0))
                    {
                        item0 = CymeVik.Localization.LocalizedString(item0);
                    }
                    var items = System.Linq.Enumerable.Skip(args, 1).ToArray();
                    for (int i = 0; i < items.Length; ++i)
                    {
                        if (CymeVik.Localization.AllLocalizedStrings.ContainsKey(items[i]))
                        {
                            items[i] = CymeVik.Localization.LocalizedString(items[i]);
                        }
                    }
                    // The string array is passed as the params object array, so each remaining
                    // part becomes one format argument.
                    return string.Format(item0, items);
                }
                else
                {
                    if (CymeVik.Localization.AllLocalizedStrings.ContainsKey(this.message))
                    {
                        return CymeVik.Localization.LocalizedString(this.message);
                    }
                    else
                    {
                        return this.message;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to parse mail message.\nException: " + e.ToString());
                return CymeVik.Localization.LocalizedString("UI_MAIL_MESSAGE_ERROR");
            }
        }
    }
}
