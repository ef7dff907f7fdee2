/*
 * Adds a string extension that fills {{key}} placeholders from a dictionary, returning null for a
 * null template.
 */
using System.Collections.Generic;

namespace GartaLin.Utils {
    public static class Template {

        public static string _(this string template, Dictionary<string, string> values) {
            if (template == null)
                return null;

            foreach (var item in values) {
                // Pairs are applied in turn, so a value containing another placeholder may be
                // expanded by a later pair.
                template = template.Replace("{{" + item.Key + "}}", item.Value);
            }

            return template;
        }

    }
}
