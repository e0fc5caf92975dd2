/*
 * Maps rows of dbo.Variables to objects for LINQ to SQL. RepositoryDataContext exposes them as
 * Variables, and the console grid edits them and submits through its data context. Each column
 * property reads and writes a private field named in its attribute's Storage. Setters raise
 * PropertyChanging and PropertyChanged only when the value differs, which lets the context track
 * edits. The columns marked NOT NULL are id, name, variableType and createdDT; the others accept
 * null.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace WelvaLix.EnterpriseVariables
{
	/// <summary>
	/// LINQ to SQL mapping for dbo.Variables, the table of every variable, workflow and routing configuration.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Variables")]
	public class Variable : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared empty-name argument serves every PropertyChanging event.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _id;
		
		private string _name;
		
		private string _variableType;
		
		/// <summary>
		/// The console offers "*" or a target's deployed application name here.
		/// </summary>
		private string _applicationScope;
		
		/// <summary>
		/// The console offers 0 or a target's scope number here.
		/// </summary>
		private System.Nullable<int> _environmentScope;
		
		private System.Nullable<bool> _readonly;
		
		/// <summary>
		/// Holds the number of a Category value. The console shows it by name and stores the parsed
		/// number back.
		/// </summary>
		private System.Nullable<int> _category;
		
		/// <summary>
		/// The text the console shows and edits in its value column.
		/// </summary>
		private string _defaultValue;
		
		private string _runtimeValue;
		
		/// <summary>
		/// Not nullable, matching its NOT NULL column. The console's save does not set it.
		/// </summary>
		private System.DateTime _createdDT;
		
		/// <summary>
		/// The console sets this to local time each time it saves a row.
		/// </summary>
		private System.Nullable<System.DateTime> _updatedDT;
		
		private string _description;
		
		/// <summary>
		/// Edited in the console's checkbox column.
		/// </summary>
		private System.Nullable<bool> _checkOut;
		
		/// <summary>
		/// Shown as the value cell's error mark in the console, which stores an empty mark as null.
		/// </summary>
		private string _errorText;
		
		public Variable()
		{
		}
		
		/// <summary>
		/// The primary key. The context identifies a loaded Variable by it, so SubmitChanges
		/// updates the row with this id.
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
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false matches the NOT NULL column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", DbType="VarChar(128) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				// The != operator on strings compares by value, so assigning equal text raises no
				// events and the object does not count as changed.
				if ((this._name != value))
				{
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("name");
				}
			}
		}
		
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
				if ((this._environmentScope != value))
				{
					this.SendPropertyChanging();
					this._environmentScope = value;
					this.SendPropertyChanged("environmentScope");
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_checkOut", DbType="Bit")]
		public System.Nullable<bool> checkOut
		{
			get
			{
				return this._checkOut;
			}
			set
			{
				if ((this._checkOut != value))
				{
					this.SendPropertyChanging();
					this._checkOut = value;
					this.SendPropertyChanged("checkOut");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_errorText", DbType="VarChar(MAX)")]
		public string errorText
		{
			get
			{
				return this._errorText;
			}
			set
			{
				if ((this._errorText != value))
				{
					this.SendPropertyChanging();
					this._errorText = value;
					this.SendPropertyChanged("errorText");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before any field changes, so listeners see the old values.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised after the field is assigned, carrying the column property's name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
