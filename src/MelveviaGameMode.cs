using UnityEngine;

public class MelveviaGameMode : GameMode {
	public float uiDepthValue = 0f;
	public float cameraDepthValue = -10f;
	public float boardDepthValue = 35f;

	public float uiDistance {
		get { return Mathf.Abs(uiDepthValue - cameraDepthValue); }
	}

	public float boardDistance {
		get { return Mathf.Abs(boardDepthValue - cameraDepthValue); }
	}

	/// <summary>
	/// Projects specified position onto game layer by changing its depth appropriately. Does not change <c>X</c>
	/// and <c>Y</c> components. Is perspective-aware.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="targetGameLayer">The target game layer.</param>
	public Vector3 ProjectPositionOnGameLayer(Vector3 position, GameLayer targetGameLayer) {
		Camera mainCamera = Camera.main;
		var cameraDepth = mainCamera.transform.position.z;
		var positionDepth = Mathf.Abs(cameraDepth - position.z);

		// Positions already on the target layer come back unchanged.
		if (Mathf.Approximately(positionDepth, boardDistance) && targetGameLayer == GameLayer.BoardLayer)
			return position;

		if (Mathf.Approximately(positionDepth, uiDistance) && targetGameLayer == GameLayer.UILayer)
			return position;

		// With an orthographic camera only depth changes; x and y stay as they are.
		if (mainCamera.orthographic) {
			position.z = targetGameLayer == GameLayer.BoardLayer ? boardDepthValue : uiDepthValue;
			return position;
		}
		Vector3 cameraPosition = mainCamera.transform.position;
		// Scales the offset from the camera by the ratio of layer distances. With the defaults the
		// board is 45 from the camera and the UI 10, so moving to the board multiplies the offset
		// by 4.5.
		float ratio = (targetGameLayer == GameLayer.BoardLayer) ? (boardDistance / uiDistance) : (uiDistance / boardDistance);
		return cameraPosition + (ratio * (position - cameraPosition));
	}

	/// <summary>
	/// Projects specified position by moving it forward of her current depth. Positive values means forward the camera.
	/// </summary>
	/// <returns>The position by distance.</returns>
	/// <param name="position">Position.</param>
	/// <param name="distance">Distance.</param>
	public Vector3 ProjectPositionByDistance(Vector3 position, float distance) {
		Camera mainCamera = Camera.main;
		var cameraDepth = mainCamera.transform.position.z;
		var positionDepth = Mathf.Abs(cameraDepth - position.z);
		if (mainCamera.orthographic) {
			position.z = cameraDepth + distance;
			return position;
		}
		Vector3 cameraPosition = mainCamera.transform.position;
        // Scales the offset from the camera so its depth becomes distance.
        float ratio = distance / positionDepth;
		return cameraPosition + (ratio * (position - cameraPosition));
	}

	/// <summary>
	/// Projects specified vector onto the specified game layer.
	/// </summary>
	/// <returns>The vector on game layer.</returns>
	/// <param name="vector">Vector.</param>
	/// <param name="targetGameLayer">The target game layer.</param>
	public Vector3 ProjectVectorOnGameLayer(Vector3 vector, GameLayer targetGameLayer) {
		Camera mainCamera = Camera.main;
		if (mainCamera.orthographic)
			return vector;

		// Only x and y are scaled by the ratio of layer distances; z stays as it is.
		float ratio = (targetGameLayer == GameLayer.BoardLayer) ? (boardDistance / uiDistance) : (uiDistance / boardDistance);
		Vector3 projectedVector = vector;
		projectedVector.x *= ratio;
		projectedVector.y *= ratio;
		return projectedVector;
	}

	/// <summary>
	/// Retrieves the direction of the ray emanating from the camera through a screen position.
	/// </summary>
	/// <returns>The view direction from position.</returns>
	/// <param name="position">Position.</param>
	public Vector3 ViewDirectionFromPosition(Vector3 position) {
		Camera mainCamera = Camera.main;
		// For a perspective camera this points from the position toward the camera.
		return (mainCamera.orthographic)
			? mainCamera.transform.forward
			: mainCamera.transform.position - position;
	}
}
