// Stand-in for the third-party rules engine that payer profiles are queued to for reclassification;
// no such engine is reachable here. No rule is run: the result says so (IsRuleObtained false, class
// codes 0, ErrMsg naming the rule set and the profile), so callers keep the payer's current class.
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;

namespace OutsideEngines
{
    public class BusinessDynamicFunction
    {
        public Task<ThirdPartyRuleResult> QueueProfileToThirdPartyRules(ExpandoObject profile, string ruleName)
        {
            ((IDictionary<string, object>)profile).TryGetValue("TaxProfileReferenceNo", out var reference);

            return Task.FromResult(new ThirdPartyRuleResult
            {
                IsRuleObtained = false,
                ErrMsg = "No rules engine here: " + ruleName + " was not run for profile " + reference
            });
        }
    }

    public class ThirdPartyRuleResult
    {
        public int NewClassCode { get; set; }
        public int OldClassCode { get; set; }
        public bool IsRuleObtained { get; set; }
        public string ErrMsg { get; set; }
    }
}
