/*
 * Plain data holder for an event name and a dictionary of named parameter values.
 */
using System;
using System.Collections.Generic;

namespace GartaLin.Services
{
    public class SendAnalyticsEvent
    {
        public String name;
        public IDictionary<String, object> parameters;
    }
}
