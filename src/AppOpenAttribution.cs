/*
 * Holds nine attribution fields as plain settable properties whose lowercase names mirror payload
 * keys, and prints them all on one line.
 */
using System;

public class AppOpenAttribution
{
    public string host { get; set; }
    public string af_deeplink { get; set; }
    public string scheme { get; set; }
    public string path { get; set; }
    public DateTime install_time { get; set; }
    public string media_source { get; set; }
    public string af_status { get; set; }
    public string campaign { get; set; }
    public string link { get; set; }

    public override string ToString()
    {
        // Placeholders 0 to 8 follow property order; a null property prints as empty text.
        return string.Format("[AppOpenAttribution: host={0}, af_deeplink={1}, scheme={2}, path={3}, install_time={4}, media_source={5}, af_status={6}, campaign={7}, link={8}]", new object[]{host, af_deeplink, scheme, path, install_time, media_source, af_status, campaign, link});
    }
}
