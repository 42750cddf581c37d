namespace Neurotec.ActivationWizardDotNetTrial.Properties {
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
    }
}
