/*
 * Holds a vehicle's repair state and drives its interaction prompt, visible parts and persistence.
 * Start restores position, yaw, petrol and part flags from a semicolon-separated ObscuredPrefs
 * entry named Car, then UpdateState picks the first unmet requirement among wheels, steering
 * wheel, battery and petrol. That requirement sets the vp_Switch crosshair, text and target
 * message and toggles CarVisuals, CarControl and audio; each part object is shown or hidden, and
 * the record is written back. FixedUpdate freezes the rigidbody as kinematic whenever no Terrain
 * or Obstacle surface lies beneath it.
 */
using UnityEngine;

using System;
using System.Text;

using CodeStage.AntiCheat.ObscuredTypes;

public class VehicleTelemetry : MonoBehaviour {
	/// <summary>
	/// UpdateState treats exactly 0 as empty; any other value, negative included, lets the car be
	/// driven.
	/// </summary>
	public float petrol;
	
	/// <summary>
	/// Each part flag is true when the part is fitted; false hides its object, and for wheels also
	/// its collider, in UpdateState.
	/// </summary>
	public bool carBattery;
	public bool steeringWheel;
	public bool frontLeftWheel;
	public bool frontRightWheel;
	public bool rearLeftWheel;
	public bool rearRightWheel;
	
	public GameObject speedArrow;
	public vp_Switch vpSwitch;
	
	public UnityEngine.Texture repairWheelTexture;
	public UnityEngine.Texture repairCarBatteryTexture;
	public UnityEngine.Texture repairSteeringWheelTexture;
	public UnityEngine.Texture fillPetrolTexture;
	public UnityEngine.Texture driveTexture;
	
	public GameObject audioObject;
	public GameObject steeringWheelObject;
	public GameObject frontLeftWheelObject;
	public GameObject frontRightWheelObject;
	public GameObject rearLeftWheelObject;
	public GameObject rearRightWheelObject;
	
	public GameObject frontLeftWheelCollider;
	public GameObject frontRightWheelCollider;
	public GameObject rearLeftWheelCollider;
	public GameObject rearRightWheelCollider;
	
	private RaycastHit hit;
	private bool kinematicChanged = false;

	void Start() {
		if (ObscuredPrefs.HasKey("Car")) {
			// Layout written by UpdateState: 0 to 2 position, 3 to 5 Euler angles, 6 petrol, 7
			// battery, 8 steering wheel, 9 to 12 front-left, front-right, rear-left and rear-right
			// wheels, with "1" meaning fitted.
			string[] fields = ObscuredPrefs.GetString("Car").Split(';');
			transform.position = new Vector3(float.Parse(fields[0]), float.Parse(fields[1]), float.Parse(fields[2]));
			// Only the yaw at index 4 is restored; indices 3 and 5 are ignored, so the car comes
			// back level.
			transform.rotation = Quaternion.Euler(0, float.Parse(fields[4]), 0);
			petrol = float.Parse(fields[6]);
			carBattery = fields[7].Equals("1");
			steeringWheel = fields[8].Equals("1");
			frontLeftWheel = fields[9].Equals("1");
			frontRightWheel = fields[10].Equals("1");
			rearLeftWheel = fields[11].Equals("1");
			rearRightWheel = fields[12].Equals("1");
		}
		// Runs even with no saved record, so the prompt and parts match the inspector values and a
		// first record is written.
		UpdateState();
	}
	
	void Update() {
	}
	
	protected void FixedUpdate() {
		// Nothing is checked while time is paused.
		if (Time.timeScale == 0.0f) return;
		
		Vector3 raypos = transform.position;
		// The ray starts 10 above the pivot and reaches 100, so any surface down to 90 below the
		// pivot keeps physics active.
		raypos.y += 10;

		// With no terrain or obstacle below, for example when the tile is not loaded, the car is
		// frozen kinematic so it does not fall. `kinematicChanged` marks a change of state so WakeUp
		// is called only on the transition.
		if (!Physics.Raycast(raypos, Vector3.down, out hit, 100, (1 << LayerMask.NameToLayer ("Terrain")) | (1 << LayerMask.NameToLayer ("Obstacle")))) {
			if (!rigidbody.isKinematic) {
				kinematicChanged = true;
			}
			rigidbody.isKinematic = true;
			if (kinematicChanged) {
				rigidbody.WakeUp();
				kinematicChanged = false;
			}
			
		}
		else {
			if (rigidbody.isKinematic) {
				kinematicChanged = true;
			}
			rigidbody.isKinematic = false;
			if (kinematicChanged) {
				rigidbody.WakeUp();
				kinematicChanged = false;
			}
		}
	}
	
	/// <summary>
	/// Requirements are checked in priority order and only the first unmet one sets the prompt. Any
	/// missing wheel disables both CarVisuals and CarControl. A missing steering wheel enables only
	/// CarControl. A missing battery or empty tank enables both with audio off, and only a complete
	/// car turns audio on. Example: all wheels but no steering wheel and no battery shows "Repair
	/// Steering Wheel..." first.
	/// </summary>
	public void UpdateState() {
		if(!frontLeftWheel || !frontRightWheel || !rearLeftWheel || !rearRightWheel) {
			vpSwitch.m_InteractCrosshair = repairWheelTexture;
			vpSwitch.InteractText = "Repair Wheel...";
			vpSwitch.TargetMessage = "RepairWheel";
			GetComponent<CarVisuals>().enabled = false;
			GetComponent<CarControl>().enabled = false;
			audioObject.SetActive(false);
		}
		else if (!steeringWheel) {
			vpSwitch.m_InteractCrosshair = repairSteeringWheelTexture;
			vpSwitch.InteractText = "Repair Steering Wheel...";
			vpSwitch.TargetMessage = "RepairSteeringWheel";
			GetComponent<CarVisuals>().enabled = false;
			GetComponent<CarControl>().enabled = true;
			audioObject.SetActive(false);
		}
		else if (!carBattery) {
			vpSwitch.m_InteractCrosshair = repairCarBatteryTexture;
			vpSwitch.InteractText = "Repair Car Battery...";
			vpSwitch.TargetMessage = "RepairCarBattery";
			GetComponent<CarVisuals>().enabled = true;
			GetComponent<CarControl>().enabled = true;
			audioObject.SetActive(false);
		}
		else if (petrol == 0) {
			vpSwitch.m_InteractCrosshair = fillPetrolTexture;
			vpSwitch.InteractText = "Fill Petrol...";
			vpSwitch.TargetMessage = "RepairPetrol";
			GetComponent<CarVisuals>().enabled = true;
			GetComponent<CarControl>().enabled = true;
			audioObject.SetActive(false);
		}
		else {
			vpSwitch.m_InteractCrosshair = driveTexture;
			vpSwitch.InteractText = "Drive...";
			vpSwitch.TargetMessage = "DriveVehicle";
			GetComponent<CarVisuals>().enabled = true;
			GetComponent<CarControl>().enabled = true;
			audioObject.SetActive(true);
		}
		
		// Part visibility is set apart from the prompt branch, so several missing parts are all
		// hidden at once.
		if (steeringWheel) {
			steeringWheelObject.SetActive(true);
		}
		else {
			steeringWheelObject.SetActive(false);
		}
		if (frontLeftWheel) {
			frontLeftWheelObject.SetActive(true);
			frontLeftWheelCollider.SetActive(true);
		}
		else {
			frontLeftWheelObject.SetActive(false);
			frontLeftWheelCollider.SetActive(false);
		}
		if (frontRightWheel) {
			frontRightWheelObject.SetActive(true);
			frontRightWheelCollider.SetActive(true);
		}
		else {
			frontRightWheelObject.SetActive(false);
			frontRightWheelCollider.SetActive(false);
		}
		if (rearLeftWheel) {
			rearLeftWheelObject.SetActive(true);
			rearLeftWheelCollider.SetActive(true);
		}
		else {
			rearLeftWheelObject.SetActive(false);
			rearLeftWheelCollider.SetActive(false);
		}
		if (rearRightWheel) {
			rearRightWheelObject.SetActive(true);
			rearRightWheelCollider.SetActive(true);
		}
		else {
			rearRightWheelObject.SetActive(false);
			rearRightWheelCollider.SetActive(false);
		}

		// Every call saves the car's current transform as well as its parts, in the field order
		// Start parses; Save flushes the entry.
		ObscuredPrefs.SetString("Car", transform.position.x + ";" + transform.position.y + ";" + transform.position.z + ";" + transform.rotation.eulerAngles.x + ";" + transform.rotation.eulerAngles.y + ";" + transform.rotation.eulerAngles.z + ";" + petrol + ";" + (carBattery ? "1" : "0") + ";" + (steeringWheel ? "1" : "0") + ";" + (frontLeftWheel ? "1" : "0") + ";" + (frontRightWheel ? "1" : "0") + ";" + (rearLeftWheel ? "1" : "0") + ";" + (rearRightWheel ? "1" : "0"));
		ObscuredPrefs.Save();
	}
}
