namespace Bravorio.Common.RessourceHandlerXML
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class BravorioBody {
        
        private List<BravorioElementType> _bravorioElement;
        
        public BravorioBody() {
            this._bravorioElement = new List<BravorioElementType>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BravorioElement")]
        public List<BravorioElementType> BravorioElement {
            get {
                return this._bravorioElement;
            }
            set {
                this._bravorioElement = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class BravorioElementType {
        
        private string _documentation;
        
        private List<BravorioElementType> _bravorioElement;
        
        private string _name;
        
        private string _type;
        
        private string _value;

        public BravorioElementType() {
            this._bravorioElement = new List<BravorioElementType>();
        }
        
        public string Documentation {
            get {
                return this._documentation;
            }
            set {
                this._documentation = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BravorioElement")]
        public List<BravorioElementType> BravorioElement {
            get {
                return this._bravorioElement;
            }
            set {
                this._bravorioElement = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this._type;
            }
            set {
                this._type = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this._value;
            }
            set {
                this._value = value;
            }
        }
    }
}
