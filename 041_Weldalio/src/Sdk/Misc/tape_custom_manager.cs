using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using Weldalio.Util;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// The user's tab pages under the quotation page's right-bottom panel (the "tape"): which
    /// modules the panel shows, in order, kept in users\config\tape_custom.json beside the program
    /// (read on first use, written by save).
    /// </summary>
    public class tape_custom_manager
    {
        public static tape_custom_manager current { get; } =
            new tape_custom_manager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "tape_custom.json"));

        private readonly string filePath;

        public tape_custom_manager(string filePath)
        {
            this.filePath = filePath;
            tab_page_definition = Load();
        }

        /// <summary>The tab pages in order; empty when none were saved.</summary>
        public List<moduleinfo> tab_page_definition;

        public List<moduleinfo> get_tab_page_definition()
        {
            return tab_page_definition;
        }

        /// <summary>
        /// The fields of the tape's status page (the "StatusBoard" tab, the handicap data) in its columns' order:
        /// a query column's own field, else the quote field of the column's id; none while that page has no columns.
        /// </summary>
        public List<Field> status_field
        {
            get
            {
                var page = tab_page_definition.Find(it => it.ModuleKey == "StatusBoard");
                return (page?.fields ?? new List<RelatedQuotationDefinition>())
                    .Select(column => column.related_obj as Field ?? QuoteField.FromID((uint)column.id)).ToList();
            }
        }

        /// <summary>Takes the edited tab pages in place of the current ones and saves them.</summary>
        public void update_tab_page_definition(List<moduleinfo> definitions)
        {
            tab_page_definition = definitions ?? new List<moduleinfo>();
            save();
        }

        public void save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(tab_page_definition, Formatting.Indented));
        }

        private List<moduleinfo> Load()
        {
            try
            {
                if (File.Exists(filePath))
                {
                    return JsonConvert.DeserializeObject<List<moduleinfo>>(File.ReadAllText(filePath)) ?? new List<moduleinfo>();
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("tape_custom_manager: " + filePath + " is unreadable: " + e.Message);
            }
            return new List<moduleinfo>();
        }
    }

    /// <summary>One tab page of the tape: the module's key and name, and how the user may treat it.</summary>
    public class moduleinfo
    {
        public string ModuleKey { get; set; }
        public string ModuleName { get; set; }
        public bool isVisible { get; set; }
        public bool isCustom { get; set; }
        public bool is_can_drag { get; set; }
        /// <summary>The page's columns (a quotation page's header scheme), kept with the page.</summary>
        public List<RelatedQuotationDefinition> fields { get; set; }
    }
}
