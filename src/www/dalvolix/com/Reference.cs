namespace RocketRacer.www.dalvolix.com {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RocketRacerServiceSoap", Namespace="http://www.dalvolix.com/")]
    public partial class RocketRacerService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback UploadHighscoreOperationCompleted;

        public RocketRacerService() {
            this.Url = global::RocketRacer.Properties.Settings.Default.RocketRacer_www_dalvolix_com_RocketRacerService;
        }

        public event UploadHighscoreCompletedEventHandler UploadHighscoreCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dalvolix.com/UploadHighscore", RequestNamespace="http://www.dalvolix.com/", ResponseNamespace="http://www.dalvolix.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UploadHighscore(int score, string levelName) {
            object[] results = this.Invoke("UploadHighscore", new object[] {
                        score,
                        levelName});
            return ((bool)(results[0]));
        }

        public void UploadHighscoreAsync(int score, string levelName) {
            this.UploadHighscoreAsync(score, levelName, null);
        }

        public void UploadHighscoreAsync(int score, string levelName, object userState) {
            if ((this.UploadHighscoreOperationCompleted == null)) {
                this.UploadHighscoreOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadHighscoreOperationCompleted);
            }
            this.InvokeAsync("UploadHighscore", new object[] {
                        score,
                        levelName}, this.UploadHighscoreOperationCompleted, userState);
        }

        private void OnUploadHighscoreOperationCompleted(object arg) {
            if ((this.UploadHighscoreCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UploadHighscoreCompleted(this, new UploadHighscoreCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UploadHighscoreCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal UploadHighscoreCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTop10HighscoresCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        internal GetTop10HighscoresCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTop10HighscoresForModCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        internal GetTop10HighscoresForModCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetLatestRCVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        internal GetLatestRCVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
        }
    }
}
