/*
 * LINQ to SQL entity for one row of dbo.Variables, the table This queries by name and scope. Each
 * column lives in a private field behind a property whose setter raises PropertyChanging before
 * the write and PropertyChanged after, which lets a DataContext tracking the object record the
 * change. ToString lists the name, type, both scopes and the default value.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace PrivoTo.MSCore.Services
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Variables")]
	public class Variables : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared args instance with an empty property name is sent for every PropertyChanging
		/// event, so handlers cannot tell from it which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _id;
		
		private string _name;
		
		private string _variableType;
		
		/// <summary>
		/// Nullable column, but lookups in This match only '*' or an exact name, so a row with null
		/// here is never selected.
		/// </summary>
		private string _applicationScope;
		
		/// <summary>
		/// Nullable in the mapping; the queries in This treat 0, not null, as the any-environment
		/// value, so a row with null here matches no lookup.
		/// </summary>
		private System.Nullable<int> _environmentScope;
		
		private System.Nullable<bool> _readonly;
		
		private System.Nullable<int> _category;
		
		/// <summary>
		/// Holds the text VariablesHelper works on: a Visual Basic expression of variableType for
		/// the Get methods, or workflow XAML for This.Exec.
		/// </summary>
		private string _defaultValue;
		
		private string _runtimeValue;
		
		private System.DateTime _createdDT;
		
		private System.Nullable<System.DateTime> _updatedDT;
		
		private string _description;
			
		public Variables()
		{
		}
		
		/// <summary>
		/// Primary key, which LINQ to SQL uses to identify the row when it writes changes back.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid id
		{
			get
			{
				return this._id;
			}
			set
			{
				// Assigning an equal value raises no events, so a tracking DataContext sees no
				// change.
				if ((this._id != value))
                {
					// Changing fires before the field is written, so a listener still reads the
					// old value.
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", DbType="VarChar(128) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				if ((this._name != value))
				{
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("name");
				}
			}
		}
		
		/// <summary>
		/// Type name resolved by VariablesHelper.Evaluation; a name without a dot gets "System."
		/// prefixed, so "Int32" means System.Int32.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_variableType", DbType="VarChar(256) NOT NULL", CanBeNull=false)]
		public string variableType
		{
			get
			{
				return this._variableType;
			}
			set
			{
				if ((this._variableType != value))
				{
					this.SendPropertyChanging();
					this._variableType = value;
					this.SendPropertyChanged("variableType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_applicationScope", DbType="VarChar(160)")]
		public string applicationScope
		{
			get
			{
				return this._applicationScope;
			}
			set
			{
				if ((this._applicationScope != value))
				{
					this.SendPropertyChanging();
					this._applicationScope = value;
					this.SendPropertyChanged("applicationScope");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_environmentScope", DbType="Int")]
		public System.Nullable<int> environmentScope
		{
			get
			{
				return this._environmentScope;
			}
			set
			{
				// Lifted comparison on Nullable<int>: null against 5 counts as a change, null
				// against null does not.
				if ((this._environmentScope != value))
				{
					this.SendPropertyChanging();
					this._environmentScope = value;
					this.SendPropertyChanged("environmentScope");
				}
			}
		}
		
		/// <summary>
		/// The column name is given explicitly because the property needs the @ escape, readonly
		/// being a C# keyword.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="readonly", Storage="_readonly", DbType="Bit")]
		public System.Nullable<bool> @readonly
		{
			get
			{
				return this._readonly;
			}
			set
			{
				if ((this._readonly != value))
				{
					this.SendPropertyChanging();
					this._readonly = value;
					this.SendPropertyChanged("readonly");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_category", DbType="Int")]
		public System.Nullable<int> category
		{
			get
			{
				return this._category;
			}
			set
			{
				if ((this._category != value))
				{
					this.SendPropertyChanging();
					this._category = value;
					this.SendPropertyChanged("category");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_defaultValue", DbType="VarChar(MAX)")]
		public string defaultValue
		{
			get
			{
				return this._defaultValue;
			}
			set
			{
				if ((this._defaultValue != value))
				{
					this.SendPropertyChanging();
					this._defaultValue = value;
					this.SendPropertyChanged("defaultValue");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_runtimeValue", DbType="VarChar(MAX)")]
		public string runtimeValue
		{
			get
			{
				return this._runtimeValue;
			}
			set
			{
				if ((this._runtimeValue != value))
				{
					this.SendPropertyChanging();
					this._runtimeValue = value;
					this.SendPropertyChanged("runtimeValue");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL column backed by a non-nullable field, so a new object left unset carries
		/// DateTime.MinValue.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_createdDT", DbType="DateTime NOT NULL")]
		public System.DateTime createdDT
		{
			get
			{
				return this._createdDT;
			}
			set
			{
				if ((this._createdDT != value))
				{
					this.SendPropertyChanging();
					this._createdDT = value;
					this.SendPropertyChanged("createdDT");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updatedDT", DbType="DateTime")]
		public System.Nullable<System.DateTime> updatedDT
		{
			get
			{
				return this._updatedDT;
			}
			set
			{
				if ((this._updatedDT != value))
				{
					this.SendPropertyChanging();
					this._updatedDT = value;
					this.SendPropertyChanged("updatedDT");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_description", DbType="VarChar(512)")]
		public string description
		{
			get
			{
				return this._description;
			}
			set
			{
				if ((this._description != value))
                {
					this.SendPropertyChanging();
					this._description = value;
					this.SendPropertyChanged("description");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a subclass can change how notification is sent; with no handler attached
		/// nothing is raised.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Creates new args per call carrying the property name, unlike the shared args used for
		/// PropertyChanging.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Multi-line text with CRLF breaks and tab indents; a null environment scope prints as
        /// empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Variable:\r\n\tName = {0}\r\n\tVariableType = {1}\r\n\tApplicationScope = {2}\r\n\tEnvironmentScope = {3}\r\n\tDefaultValue = {4}\r\n",this.name, this.variableType, this.applicationScope, this.environmentScope, this.defaultValue);
        }
    }
}
