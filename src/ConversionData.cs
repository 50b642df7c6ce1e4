/// <summary>
/// Property names match the payload keys so JSON deserializes by name; fields absent from the
/// payload stay null.
/// </summary>
public class ConversionData
{
    //AppsFlyer live payload example for install

    // conversionData {
    // 	"af_status" = "Non-organic";
    // 	"media_source" = "apps_inhouse_int";
    // 	campaign = "11111111(0e738bd1-85c9-436e-95bb-78973080f930)";
    // 	"af_sub1" = "device_limit_reached";
    // 	"ad_id" = 140783898;
    // 	adset = "10101010";
    // 	channel = "static";
    // 	"adset_id" = 27996724;
    // 	"campaign_id" = 11283200;
    // 	af_siteid = "42910";
    // 	af_sub_siteid = "11111111(0e738bd1-85c9-436e-95bb-78973080f930)";
    // }
    public string af_status { get; set; }
    public string media_source { get; set; }
    public string campaign { get; set; }
    public string af_sub1 { get; set; }
    /// <summary>
    /// Numeric ids in the payload, such as ad_id, are read into strings here.
    /// </summary>
    public string ad_id { get; set; }
    public string adset_id { get; set; }
    public string adset { get; set; }
    public string campaign_id { get; set; }
}
