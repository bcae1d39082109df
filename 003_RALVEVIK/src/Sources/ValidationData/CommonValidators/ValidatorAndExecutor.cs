/*
 * Pairs a parameter validator with the controller call that runs one command. The abstract base
 * keeps the validator in _validator and forwards every validation method to it. Each concrete
 * class picks its default validator in its constructor and maps RunCommand to one XbotController
 * or SysCmdManager method. Those two controllers are static, created once and shared by every
 * instance. Cloning rebuilds the concrete class around a serialized copy of its validator, so a
 * clone shares the controllers but not the validator state.
 */
using System;


namespace RALVEVIK
{
	//Common generic command validator. It combines ValidatorV2 with a command runner. It is 
	//serializable and can be cloned
	[Serializable()]
	internal abstract class ValidatorAndExecutor : IValidatorV2, ICmdExecutor, IValidatorAndExecutor
	{
		/// <summary>
		/// Because it is static, it is created once in the static constructor and shared by all
		/// instances and clones. Static fields are not part of an instance's serialized state.
		/// </summary>
		protected static XbotController _xbotCmds;
		protected static SysCmdManager _systemCmds;
		/// <summary>
		/// This is null until AssignValidator runs, and every forwarding method dereferences it, so
		/// each constructor must assign it first; all constructors here do.
		/// </summary>
		protected IValidatorV2 _validator;

		static ValidatorAndExecutor()
		{
			_xbotCmds = new XbotController();
			_systemCmds = new SysCmdManager();
		}





		/// <summary>
		/// Replaces the validator wholesale, so data input into the previous one is not carried
		/// over.
		/// </summary>
		public void AssignValidator(IValidatorV2 validator)
		{
			_validator = validator;
		}


		public VALIDSTATUS CheckAllValidity()
		{
			return _validator.CheckAllValidity();
		}


		public object GetFullValidator()
		{
			return _validator.GetFullValidator();
		}


		public object GetStoredData(VALIDATIONCMDS dataType)
		{
			return _validator.GetStoredData(dataType);
		}


		public Type GetStoredDateType(VALIDATIONCMDS dataType)
		{
			return _validator.GetStoredDateType(dataType);
		}


		public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
		{
			return _validator.InputData(dataString, validateType, out errorMessage);
		}

		/// <summary>
		/// The data to run is the argument, not necessarily this object's own validator, so callers
		/// may pass another validator that holds the values.
		/// </summary>
		public abstract FullPMCRtn RunCommand(IValidatorV2 inputData);

		//Clone
		public abstract object SerializedCopy();
		/// <summary>
		/// Each subclass's SerializedCopy uses this to build the clone's validator, and the copy
		/// comes from the validator's own SerializedCopy.
		/// </summary>
		protected object ValidatorSerializedCopy()
		{
			return _validator.SerializedCopy();
		}
    }


    //Serializable implementation of validator & executor for cmd:
    //DefineMoverStereotype
    [Serializable()]
    internal class DefineMoverStereotypeValidatorAndExecutor : ValidatorAndExecutor
	{
		/// <summary>
		/// The default constructor builds a fresh, empty validator. The second constructor adopts a
		/// given one, which is how SerializedCopy wires the copied validator into the clone.
		/// </summary>
		public DefineMoverStereotypeValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public DefineMoverStereotypeValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.DefineMoverStereotypes(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			// The clone is a new instance of the same class around the copied validator, while the
			// static controllers stay shared.
			return new DefineMoverStereotypeValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//ReadMoverStereotype
	[Serializable()]
	internal class ReadMoverStereotypeValidatorAndExecutor : ValidatorAndExecutor
	{
		public ReadMoverStereotypeValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public ReadMoverStereotypeValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.ReadStereotypeDefinition(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new ReadMoverStereotypeValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//XBID.AssignStereotype
	[Serializable()]
	internal class AssignStereotypeToMoverValidatorAndExecutor : ValidatorAndExecutor
	{
		public AssignStereotypeToMoverValidatorAndExecutor() : base()
		{
			// Uses ValidatorV2WithXID so ID and label fields are routed to an ID validator.
			// AssignIDValidator casts _validator to that type, so an instance built with another
			// validator type through the second constructor throws InvalidCastException there.
			this.AssignValidator(new ValidatorV2WithXID());
		}


		public AssignStereotypeToMoverValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}

		//If a different ID validator without the XID storage is used, use this method
		//so that it is properly assigned in the ValidatorV2WithXID class
		public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
		{
			((ValidatorV2WithXID)_validator).AssignIDValidator(ref inputIDValidator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.AssignStereotypeToMover(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new AssignStereotypeToMoverValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}


	//Serializable implementation of validator & executor for cmd:
	//XBID.GetStatus
	[Serializable()]
	internal class GetXbotStatusValidatorAndExecutor : ValidatorAndExecutor
	{
		public GetXbotStatusValidatorAndExecutor() : base()
		{
			// Uses the same ID-aware validator as stereotype assignment, and the same cast rule
			// applies to its AssignIDValidator.
			this.AssignValidator(new ValidatorV2WithXID());
		}


		public GetXbotStatusValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		//If a different ID validator without the XID storage is used, use this method
		//so that it is properly assigned in the ValidatorV2WithXID class
		public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
		{
			((ValidatorV2WithXID)_validator).AssignIDValidator(ref inputIDValidator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.GetXBOTStatus(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new GetXbotStatusValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//ZoneCmd.ZoneControl
	[Serializable()]
	internal class ZoneControlValidatorAndExecutor : ValidatorAndExecutor
	{
		public ZoneControlValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public ZoneControlValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			// Zone commands go to the shared SysCmdManager rather than the XbotController.
			return _systemCmds.ZoneControl(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new ZoneControlValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//Xbot.AsyncMotion
	[Serializable()]
	internal class AsyncMotionValidatorAndExecutor : ValidatorAndExecutor, IAsyncCmdInfo
	{
		public AsyncMotionValidatorAndExecutor() : base()
		{
			// Needs an AsyncMotionValidator because InputAsyncData and GetAsyncMotionData cast
			// _validator to it; a different validator given to the second constructor makes those
			// casts throw.
			this.AssignValidator(new AsyncMotionValidator());
		}


		public AsyncMotionValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.AsyncMotion(inputData);
		}


		public VALIDSTATUS InputAsyncData(System.Collections.Generic.IList<SingleAsyncData> asyncInputData, out string errorMessage)
		{
			// Forwards the rows to the AsyncMotionValidator, whose accepted rows
			// GetAsyncMotionData later returns.
			return ((AsyncMotionValidator)_validator).InputAsyncData(asyncInputData, out errorMessage);
		}


		public System.Collections.Generic.List<SingleAsyncData> GetAsyncMotionData()
		{
			return ((AsyncMotionValidator)_validator).GetAsyncMotionData();
		}


		//Clone
		public override object SerializedCopy()
		{
			return new AsyncMotionValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//XBID.Enable
	[Serializable()]
	internal class ActivationValidatorAndExecutor : ValidatorAndExecutor
	{
		public ActivationValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public ActivationValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return _xbotCmds.ActivateXBOTs(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new ActivationValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//XBID.Disable
	[Serializable()]
	internal class DeacctivationValidatorAndExecutor : ValidatorAndExecutor
	{
		public DeacctivationValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public DeacctivationValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			// Enable and Disable use the same plain ValidatorV2 setup and differ only in which
			// controller method runs.
			return _xbotCmds.DeactivateXBOTs(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new DeacctivationValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



	//Serializable implementation of validator & executor for cmd:
	//ZoneCmd.GetZoneStatus
	[Serializable()]
	internal class GetZoneStatusValidatorAndExecutor : ValidatorAndExecutor
	{
		public GetZoneStatusValidatorAndExecutor() : base()
		{
			this.AssignValidator(new ValidatorV2());
		}


		public GetZoneStatusValidatorAndExecutor(IValidatorV2 validator) : base()
		{
			this.AssignValidator(validator);
		}


		public override FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			// Like ZoneControl, this goes through the shared SysCmdManager.
			return _systemCmds.GetZoneStatus(inputData);
		}


		//Clone
		public override object SerializedCopy()
		{
			return new GetZoneStatusValidatorAndExecutor((IValidatorV2)(this.ValidatorSerializedCopy()));
		}
	}



}
