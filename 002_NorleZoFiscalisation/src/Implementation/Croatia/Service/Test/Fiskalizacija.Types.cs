using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Test
{
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(AnonymousType = true, Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
	public class RacunZahtjev {
		
		private ZaglavljeType zaglavljeField;
		
		private RacunType racunField;
		
		private SignatureType signatureField;
		
		private string idField;
		
		[XmlElement(Order=0)]
		public ZaglavljeType Zaglavlje {
			get {
				return zaglavljeField;
			}
			set {
				zaglavljeField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public RacunType Racun {
			get {
				return racunField;
			}
			set {
				racunField = value;
			}
		}
		
		[XmlElement(Namespace="http://www.w3.org/2000/09/xmldsig#", Order=2)]
		public SignatureType Signature {
			get {
				return signatureField;
			}
			set {
				signatureField = value;
			}
		}
		
		[XmlAttribute()]
		public string Id {
			get {
				return idField;
			}
			set {
				idField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class ZaglavljeType {
		
		private string idPorukeField;
		
		private string datumVrijemeField;
		
		[XmlElement(Order=0)]
		public string IdPoruke {
			get {
				return idPorukeField;
			}
			set {
				idPorukeField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string DatumVrijeme {
			get {
				return datumVrijemeField;
			}
			set {
				datumVrijemeField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class PoslovniProstoriOdgovorType {
		
		private PoslovnicaOdgovorType[] poslovnicaOdgovorField;
		
		[XmlElement("PoslovnicaOdgovor", Order=0)]
		public PoslovnicaOdgovorType[] PoslovnicaOdgovor {
			get {
				return poslovnicaOdgovorField;
			}
			set {
				poslovnicaOdgovorField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class PoslovnicaOdgovorType {
		
		private string oznPosPrField;
		
		private object itemField;
		
		[XmlElement(Order=0)]
		public string OznPosPr {
			get {
				return oznPosPrField;
			}
			set {
				oznPosPrField = value;
			}
		}
		
		[XmlElement("Greske", typeof(GreskeType), Order=1)]
		[XmlElement("PorukaOdgovora", typeof(PorukaOdgovoraType), Order=1)]
		public object Item {
			get {
				return itemField;
			}
			set {
				itemField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class GreskeType {
		
		private GreskaType[] greskaField;
		
		[XmlElement("Greska", Order=0)]
		public GreskaType[] Greska {
			get {
				return greskaField;
			}
			set {
				greskaField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class GreskaType {
		
		private string sifraGreskeField;
		
		private string porukaGreskeField;
		
		[XmlElement(Order=0)]
		public string SifraGreske {
			get {
				return sifraGreskeField;
			}
			set {
				sifraGreskeField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string PorukaGreske {
			get {
				return porukaGreskeField;
			}
			set {
				porukaGreskeField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class PorukaOdgovoraType {
		
		private string sifraPorukeField;
		
		private string porukaField;
		
		[XmlElement(Order=0)]
		public string SifraPoruke {
			get {
				return sifraPorukeField;
			}
			set {
				sifraPorukeField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string Poruka {
			get {
				return porukaField;
			}
			set {
				porukaField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class PoslovnicaType {
		
		private string oznPosPrField;
		
		private object itemField;
		
		[XmlElement(Order=0)]
		public string OznPosPr {
			get {
				return oznPosPrField;
			}
			set {
				oznPosPrField = value;
			}
		}
		
		[XmlElement("Iznimka", typeof(IznimkeType), Order=1)]
		[XmlElement("Redovno", typeof(RedovnoType), Order=1)]
		public object Item {
			get {
				return itemField;
			}
			set {
				itemField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class IznimkeType {
		
		private string datumField;
		
		private object[] itemsField;
		
		[XmlElement(Order=0)]
		public string Datum {
			get {
				return datumField;
			}
			set {
				datumField = value;
			}
		}
		
		[XmlElement("Dvokratno", typeof(DvokratnoIznimkeType), Order=1)]
		[XmlElement("Jednokratno", typeof(JednokratnoIznimkeType), Order=1)]
		public object[] Items {
			get {
				return itemsField;
			}
			set {
				itemsField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class DvokratnoIznimkeType {
		
		private DioDvokratnogType dioDvokratnogField;
		
		private string radnoVrijemeOdField;
		
		private string radnoVrijemeDoField;
		
		[XmlElement(Order=0)]
		public DioDvokratnogType DioDvokratnog {
			get {
				return dioDvokratnogField;
			}
			set {
				dioDvokratnogField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string RadnoVrijemeOd {
			get {
				return radnoVrijemeOdField;
			}
			set {
				radnoVrijemeOdField = value;
			}
		}
		
		[XmlElement(Order=2)]
		public string RadnoVrijemeDo {
			get {
				return radnoVrijemeDoField;
			}
			set {
				radnoVrijemeDoField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class JednokratnoIznimkeType {
		
		private string radnoVrijemeOdField;
		
		private string radnoVrijemeDoField;
		
		[XmlElement(Order=0)]
		public string RadnoVrijemeOd {
			get {
				return radnoVrijemeOdField;
			}
			set {
				radnoVrijemeOdField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string RadnoVrijemeDo {
			get {
				return radnoVrijemeDoField;
			}
			set {
				radnoVrijemeDoField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class RedovnoType {
		
		private string datumOdField;
		
		private string datumDoField;
		
		private string napomenaField;
		
		private object[] itemsField;
		
		[XmlElement(Order=0)]
		public string DatumOd {
			get {
				return datumOdField;
			}
			set {
				datumOdField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string DatumDo {
			get {
				return datumDoField;
			}
			set {
				datumDoField = value;
			}
		}
		
		[XmlElement(Order=2)]
		public string Napomena {
			get {
				return napomenaField;
			}
			set {
				napomenaField = value;
			}
		}
		
		[XmlElement("Dvokratno", typeof(DvokratnoType), Order=3)]
		[XmlElement("Jednokratno", typeof(JednokratnoType), Order=3)]
		[XmlElement("ParniNeparni", typeof(ParniNeparniType), Order=3)]
		[XmlElement("PoDogovoru", typeof(PoDogovoruType), Order=3)]
		public object[] Items {
			get {
				return itemsField;
			}
			set {
				itemsField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class DvokratnoType {
		
		private DanUTjednuType danUTjednuField;
		
		private DioDvokratnogType dioDvokratnogField;
		
		private string radnoVrijemeOdField;
		
		private string radnoVrijemeDoField;
		
		[XmlElement(Order=0)]
		public DanUTjednuType DanUTjednu {
			get {
				return danUTjednuField;
			}
			set {
				danUTjednuField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public DioDvokratnogType DioDvokratnog {
			get {
				return dioDvokratnogField;
			}
			set {
				dioDvokratnogField = value;
			}
		}
		
		[XmlElement(Order=2)]
		public string RadnoVrijemeOd {
			get {
				return radnoVrijemeOdField;
			}
			set {
				radnoVrijemeOdField = value;
			}
		}
		
		[XmlElement(Order=3)]
		public string RadnoVrijemeDo {
			get {
				return radnoVrijemeDoField;
			}
			set {
				radnoVrijemeDoField = value;
			}
		}
	}
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	[DebuggerStepThrough()]
	[XmlType(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
	public class JednokratnoType {
		
		private DanUTjednuType danUTjednuField;
		
		private string radnoVrijemeOdField;
		
		private string radnoVrijemeDoField;
		
		[XmlElement(Order=0)]
		public DanUTjednuType DanUTjednu {
			get {
				return danUTjednuField;
			}
			set {
				danUTjednuField = value;
			}
		}
		
		[XmlElement(Order=1)]
		public string RadnoVrijemeOd {
			get {
				return radnoVrijemeOdField;
			}
			set {
				radnoVrijemeOdField = value;
			}
		}
		
		[XmlElement(Order=2)]
		public string RadnoVrijemeDo {
			get {
				return radnoVrijemeDoField;
			}
			set {
				radnoVrijemeDoField = value;
			}
		}
	}
}
