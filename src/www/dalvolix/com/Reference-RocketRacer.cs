namespace RocketRacer.www.dalvolix.com {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void UploadHighscoreCompletedEventHandler(object sender, UploadHighscoreCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetTop10HighscoresCompletedEventHandler(object sender, GetTop10HighscoresCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetTop10HighscoresForModCompletedEventHandler(object sender, GetTop10HighscoresForModCompletedEventArgs e);
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void GetLatestRCVersionCompletedEventHandler(object sender, GetLatestRCVersionCompletedEventArgs e);
}
