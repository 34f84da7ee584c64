namespace RadMeter
{
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RadMeter.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Aggiornamento {
            get {
                return ResourceManager.GetString("Aggiornamento", resourceCulture);
            }
        }
        
        internal static string Attiva {
            get {
                return ResourceManager.GetString("Attiva", resourceCulture);
            }
        }
        
        internal static string CentraliNuclearieTest {
            get {
                return ResourceManager.GetString("CentraliNuclearieTest", resourceCulture);
            }
        }
        
        internal static string CercaCitta {
            get {
                return ResourceManager.GetString("CercaCitta", resourceCulture);
            }
        }
        
        internal static string ChiudiTutorial {
            get {
                return ResourceManager.GetString("ChiudiTutorial", resourceCulture);
            }
        }
        
        internal static string Disclaimer {
            get {
                return ResourceManager.GetString("Disclaimer", resourceCulture);
            }
        }
        
        internal static string Dismessa {
            get {
                return ResourceManager.GetString("Dismessa", resourceCulture);
            }
        }
        
        internal static string GPSNonAttivo {
            get {
                return ResourceManager.GetString("GPSNonAttivo", resourceCulture);
            }
        }
        
        internal static string GPSNonAttivo_dec {
            get {
                return ResourceManager.GetString("GPSNonAttivo_dec", resourceCulture);
            }
        }
        
        internal static string Impostazioni {
            get {
                return ResourceManager.GetString("Impostazioni", resourceCulture);
            }
        }
        
        internal static string InCostruzione {
            get {
                return ResourceManager.GetString("InCostruzione", resourceCulture);
            }
        }
        
        internal static string Informazioni {
            get {
                return ResourceManager.GetString("Informazioni", resourceCulture);
            }
        }
        
        internal static string Legenda {
            get {
                return ResourceManager.GetString("Legenda", resourceCulture);
            }
        }
        
        internal static string Lingua {
            get {
                return ResourceManager.GetString("Lingua", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string PuntiInteresse {
            get {
                return ResourceManager.GetString("PuntiInteresse", resourceCulture);
            }
        }
        
        internal static string Si {
            get {
                return ResourceManager.GetString("Si", resourceCulture);
            }
        }
        
        internal static string Skin {
            get {
                return ResourceManager.GetString("Skin", resourceCulture);
            }
        }
        
        internal static string TestNucleari {
            get {
                return ResourceManager.GetString("TestNucleari", resourceCulture);
            }
        }
        
        internal static string Tutorial_txt1 {
            get {
                return ResourceManager.GetString("Tutorial_txt1", resourceCulture);
            }
        }
        
        internal static string Tutorial_txt1_b {
            get {
                return ResourceManager.GetString("Tutorial_txt1_b", resourceCulture);
            }
        }
        
        internal static string Tutorial_txt2 {
            get {
                return ResourceManager.GetString("Tutorial_txt2", resourceCulture);
            }
        }
        
        internal static string Tutorial_txt3 {
            get {
                return ResourceManager.GetString("Tutorial_txt3", resourceCulture);
            }
        }
        
        internal static string Tutorial_txt4 {
            get {
                return ResourceManager.GetString("Tutorial_txt4", resourceCulture);
            }
        }
        
        internal static string unita {
            get {
                return ResourceManager.GetString("unita", resourceCulture);
            }
        }
    }
}
