/*
 * Shows a native camera feed as a Texture2D on a quad placed in front of trackingCamera, and turns
 * tracking messages into screen-pixel corner points for zapparDelegate. Awake builds the texture
 * and sizes the quad. Setup gets the Java bridge and starts copying code files, IsZapparAvailable
 * enables Update, Initialize runs native setup, and StartCamera waits for that setup before it
 * starts tracking. Native code calls back into zapparCallback with '~'-separated strings: 10
 * fields carry a tracking result, 5 carry a camera transform and flip, and 2 carry a status.
 * Update pushes the orientation and refreshes the texture every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace Zappar
{
	/// <summary>
	/// Receives one ZapparInfo for each tracking message that zapparCallback parses successfully.
	/// </summary>
	public delegate void ZapparDelegate(ZapparInfo a_ZapInfo);
	/// <summary>
	/// Receives the second field of a two-field message whose first field is 0.
	/// </summary>
	public delegate void ZapparCameraStatusDelegate(int status);

	public class ZapparTexture : MonoBehaviour
	{
		public bool isStarted = false;
		/// <summary>
		/// Gives the native side the texture size, the native texture pointer, this object's name
		/// and the method name "zapparCallback", which is how results find their way back here.
		/// </summary>
		[DllImport("zapparTexturePtr")]
		private static extern void InitializeZappar(int width, int height, System.IntPtr textureID, string gameObjectName, string gameObjectCallback, bool isMetal, int withCamera);

		[DllImport("zapparTexturePtr")]
		private static extern void UpdateUnityTexture(System.IntPtr textureID);

		[DllImport("zapparTexturePtr")]
		private static extern void CleanUpUnityTexture();

		[DllImport("zapparTexturePtr")]
		private static extern void StartCameraTracking(int whichCamera);

		[DllImport("zapparTexturePtr")]
		private static extern void StopCameraTracking();
		
		[DllImport("zapparTexturePtr")]
		private static extern void UpdateCameraOrientation(int orientation);


		public Camera trackingCamera;
		public ZapparDelegate zapparDelegate;
		public ZapparCameraStatusDelegate zapparCameraStatusDelegate;
		public GUIText debugText;

		/// <summary>
		/// Set by Setup; InitializeAndroid and StartCameraDelay call it without a null check, so
		/// Setup has to run before Initialize and StartCamera.
		/// </summary>
		private AndroidJavaObject androidBridge;
		private Vector2 rot;
		private int rotIndex;
		private float zapparWidth;
		private float zapparHeight;
		private Texture2D m_Texture;
		private Mesh mesh;
		private Vector2[] uvs;
		/// <summary>
		/// The -1 values mean not yet known; updateView compares each current value with its last
		/// copy to decide whether to rebuild the UVs.
		/// </summary>
		private int currentOrientation = -1;
		private int lastOrientation = -1;
		private int currentFlip = -1;
		private int lastFlip = -1;
		/// <summary>
		/// A 2x2 matrix stored row by row as [a, b, c, d], filled from the five-field message and
		/// applied by multiplyCamTransform.
		/// </summary>
		private float[] currentCamTransform = new float[4];
		private float[] lastCamTransform = new float[4];
		private float initialDepth;
		/// <summary>
		/// The video fills only a previewWidth x previewHeight corner of this texture, so the UVs
		/// are scaled down, e.g. 640/1024 = 0.625 across and 480/1024 = 0.46875 up.
		/// </summary>
		private int textureWidth = 1024;
		private int textureHeight = 1024;
		/// <summary>
		/// Corners, edge midpoints and centre of a unit square at z = 1; zapparCallback multiplies
		/// each one by the tracking matrix.
		/// </summary>
		private Vector3 targetCenter = new Vector3 (0, 0, 1);
		private Vector3 targetTop = new Vector3 (0, 1, 1);
		private Vector3 targetBottom = new Vector3 (0, -1, 1);
		private Vector3 targetLeft = new Vector3 (-1, 0, 1);
		private Vector3 targetRight = new Vector3 (1, 0, 1);
		private Vector3 targetBottomLeft =  new Vector3 (-1, -1, 1);
		private Vector3 targetTopLeft = new Vector3 (-1, 1, 1);
		private Vector3 targetTopRight = new Vector3 (1, 1, 1);
		private Vector3 targetBottomRight = new Vector3 (1, -1, 1);
		/// <summary>
		/// Eight entries give the four square edges as point pairs; entries 8 and 9 are the
		/// centre-to-top line.
		/// </summary>
		private Vector2[] linePoints = new Vector2[10];
		private Vector2[] rotPoints = new Vector2[2];
		private Vector2[] centerPoints =  new Vector2[2];
		/// <summary>
		/// Set by fillScreen to the ratio of the video's height to the view's height when the video
		/// is fitted to the view's width.
		/// </summary>
		private float aspectScaleHeight = 1;
		private float aspectScaleWidth = 1;
		/// <summary>
		/// Cleared only at the end of InitializeAndroid; StartCameraDelay polls it before it starts
		/// tracking.
		/// </summary>
		private bool androidIsInitializing = true;
		private bool androidIsInit = false;
		private bool androidFilesCopied = false;
		public int deviceCamera;
		private bool isAvailable = false;
		public string[] zapCodes;
		/// <summary>
		/// Only appears in the debug text.
		/// </summary>
		public int[] tMap = new int[] {0,2,1, 3};
		/// <summary>
		/// Index 0 is a rear camera and index 1 a front camera, filled in Awake.
		/// </summary>
		public bool[] camerasAvailable;

		private static bool IsCameraAvailable(string message)
		{
			return true;
		}
		
		
			
		/// <summary>
		/// Copies five files for each zapCodes entry out of the packaged assets into persistent
		/// storage. If the target directory already exists, the whole copy is treated as done.
		/// </summary>
		IEnumerator CopyAndroidFiles()
		{
			if (androidFilesCopied)
			{
				yield break;
			}

			string fromDir = "jar:file://" + Application.dataPath + "!/assets/zapparCodes";
			string toDir = Application.persistentDataPath+"/zapparCodes";
			if (Directory.Exists(toDir))
			{
				androidFilesCopied = true;
				yield break;
			}

			// For an entry "abc", ".../assets/zapparCodes/abc/abc.trk" is copied to
			// persistentDataPath + "/zapparCodes/abc/abc.trk".
			string[] extensions = {".feats",".ref_patches",".samps",".trk",".zcs"};
			foreach (string fileName in zapCodes)
			{
				Debug.Log("CopyAndroidFiles: "+fileName);
				foreach(string extension in extensions)
				{
					Debug.Log("CopyAndroidFiles: "+extension);
					string fromPath = fromDir + "/" + fileName + "/" + fileName + extension;
					string toPath = toDir+ "/" + fileName;
					Debug.Log("copying from "+fromPath + " to "+toPath);

					WWW www = null;
					bool isGood = true;
					try
					{
						Debug.Log ("opening file "+fromPath);
						www = new WWW(fromPath);
					}
					catch(System.Exception e)
					{
						Debug.Log("Exception www: "+e.StackTrace);
						isGood = false;
					}
					if (isGood)
					{
						Debug.Log ("reading file "+fromPath);
						// Suspends the coroutine until the WWW request has finished loading the
						// asset.
						yield return www;
					}
					else
						break;
					try
					{
						Debug.Log("creating dir/file "+toPath);
						Directory.CreateDirectory( toPath);
						Debug.Log ("writing file "+toPath+"/"+fileName+extension);
						File.WriteAllBytes(toPath+"/"+fileName+extension, www.bytes);
						
					}
					catch (System.Exception e)
					{
						Debug.Log("Exception WriteAllBytes: "+e.StackTrace);
						isGood = false;
					}
					if (!isGood)
						break;

				}
			}
			// Set even when some files failed, so SetupIsDone reports true after any completed
			// pass.
			androidFilesCopied = true;
		}

		/// <summary>
		/// The androidIsInit guard makes repeat calls do nothing; native setup uses the texture
		/// created in Awake.
		/// </summary>
		IEnumerator InitializeAndroid()
		{

			if (androidIsInit)
			{
				yield break;
			}
			androidIsInit = true;
			Debug.Log( "InitializeAndroid..." );
			androidBridge.Call("init");
			InitializeZappar(m_Texture.width,m_Texture.height,m_Texture.GetNativeTexturePtr(),this.gameObject.name,"zapparCallback",false,deviceCamera);
			androidIsInitializing = false;

		}

		/// <summary>
		/// Polls every half second until initialisation finishes, then picks the camera. With both
		/// cameras present deviceCamera is kept; with only one present deviceCamera is forced to
		/// it; with none, no tracking is started.
		/// </summary>
		IEnumerator StartCameraDelay()
		{
			while(androidIsInitializing)
			{
				yield return new WaitForSeconds(0.5f);
			}
			Debug.Log("StartCamera(android) = "+deviceCamera);
			if (camerasAvailable[0]==true && camerasAvailable[1] == true)
			{
				androidBridge.Call("StartCameraTracking" , deviceCamera);
			}
			else if (camerasAvailable[0]==true)
			{
				deviceCamera=0;
				androidBridge.Call("StartCameraTracking" , 0);
			}
			else if (camerasAvailable[1]==true)
			{
				deviceCamera=1;
				androidBridge.Call("StartCameraTracking" , 1);
			}
			Debug.Log("StartCamera(android) = "+deviceCamera);
		}

		/// <summary>
		/// Does nothing unless StartCamera ran. Otherwise it first cancels any pending delayed
		/// start, so tracking cannot begin after this call.
		/// </summary>
		public void StopCamera( )
		{
			if (isStarted == false)
				return;
			isStarted = false;
			StopCoroutine("StartCameraDelay");
			Debug.Log("StopCamera() = "+deviceCamera);
			StopCameraTracking();
			if (androidBridge != null)
				androidBridge.Call("StopCameraTracking" );
		}

		public void StartCamera( )
		{
			isStarted = true;
			// Restarts the coroutine by name so at most one delayed start is pending; the string
			// form is needed for StopCoroutine(string) to match it.
			StopCoroutine("StartCameraDelay");
			StartCoroutine("StartCameraDelay");
		}

		public void CleanUp()
		{
			Debug.Log("CleanUp() = "+deviceCamera);
			CleanUpUnityTexture();
			if (m_Texture != null)
				Destroy(m_Texture);
		}
		/// <summary>
		/// Turns true once CopyAndroidFiles finishes or finds the target directory already present.
		/// </summary>
		public bool SetupIsDone()
		{
			return androidFilesCopied;
		}
		public void Setup(  )
		{
			Debug.Log("StreamingAssetsPath : "+Application.streamingAssetsPath);
			AndroidJavaClass cls = new AndroidJavaClass("com.valvorio.zapparTexturePtr.Bridge");
			
			if(cls!=null)
			{
				
				androidBridge = cls.CallStatic<AndroidJavaObject>( "instance");
				Debug.Log("AndroidZappar: Android objects created...");
				
			}
			else
			{
				Debug.Log("AndroidZappar: Error creating Android objects...");
			}
			// Started by name, so it runs across frames; poll SetupIsDone before relying on the
			// copied files.
			StartCoroutine ("CopyAndroidFiles");
		}
		/// <summary>
		/// Stores the result in isAvailable, which gates all of Update; without a bridge the result
		/// is false.
		/// </summary>
		public bool IsZapparAvailable( string message)
		{
			bool isZapparAvailable = true;
			if (androidBridge!=null)
			{
				isZapparAvailable = androidBridge.Call<bool>("isZapparAvailable", message);
			}
			else
			{
				isZapparAvailable = false;
			}
			isAvailable = isZapparAvailable;
			return isAvailable;
		}
		public void Initialize()
		{
			bool isMetal = SystemInfo.graphicsDeviceVersion.ToLower().Contains("metal");
			Debug.Log("isMetal = "+isMetal);
			StartCoroutine("InitializeAndroid");
		}
		/// <summary>
		/// Codes used: 0 portrait, 1 landscape left, 2 portrait upside down, 3 landscape right.
		/// </summary>
		private void UpdateOrientation(int orientation)
		{
			currentOrientation = orientation;
			if(androidBridge!=null)
			{
				androidBridge.Call("UpdateOrientation" );
			}
		}
		/// <summary>
		/// For example, [0, -1, 1, 0] applied to (1, 1) gives (-1, 1).
		/// </summary>
		private Vector2 multiplyCamTransform(float[] camTransformation, Vector2 point)
		{
			float newX = camTransformation[0]*point.x + camTransformation[1]*point.y;
			float newY = camTransformation[2]*point.x + camTransformation[3]*point.y;
			return new Vector2(newX,newY);
		}
		/// <summary>
		/// Rebuilds the quad and its UVs only when the preview size, orientation, flip or camera
		/// transform changed, or when needsUpdate is set.
		/// </summary>
		private void updateView(float width, float height)
		{
			bool isCamTransFormChanged = false;
			for (int ii=0; ii<4; ii++)
			{
				if (currentCamTransform[ii] != lastCamTransform[ii])
				{
					isCamTransFormChanged = true;
				}
			}
			if ( needsUpdate || zapparWidth!=width || zapparHeight != height || currentOrientation != lastOrientation || isCamTransFormChanged || lastFlip!=currentFlip)
			{
				needsUpdate = false;
				fillScreen( );
				lastOrientation  = currentOrientation;
				zapparWidth = width;
				zapparHeight = height;
				lastFlip = currentFlip;
				for (int ii=0; ii<4; ii++)
				{
					lastCamTransform[ii] = currentCamTransform[ii];
				}

				// Indices 0 to 3 are written, so the mesh needs at least four UVs.
				uvs = new Vector2[mesh.uv.Length];
				Vector2 v = new Vector2(1f,1f);

				// The quadrant of the rotated (1, 1) sets rotIndex. (-1, 1) gives 1, both negative
				// gives 2, and x > 0 with y < 0 gives 3. Anything else, including zero components,
				// keeps 0.
				rot = multiplyCamTransform(currentCamTransform,v);
				rotIndex = 0;
				// t places the four texture corners on vertex indices when currentFlip is 0, and
				// t2 does so otherwise.
				int[] t = new int[] {0,2,1, 3};
				int[] t2 = new int[] {2,0,3, 1};
				t[0] = 0;
				t[1] = 2;
				t[2] = 1;
				t[3] = 3;

				t2[0] = 2;
				t2[1] = 0;
				t2[2] = 3;
				t2[3] = 1;
				
				if (rot.x<0 && rot.y>0)
				{
					rotIndex = 1;
					t[0] = 0;
					t[1] = 2;
					t[2] = 1;
					t[3] = 3;
					
					t2[0] = 2;
					t2[1] = 0;
					t2[2] = 3;
					t2[3] = 1;
				}
				else if (rot.x<0 && rot.y<0 )
				{
					rotIndex = 2;
					t[0] = 1;
					t[1] = 3;
					t[2] = 0;
					t[3] = 2;
					
					t2[0] = 2;
					t2[1] = 0;
					t2[2] = 3;
					t2[3] = 1;
				}
				else if (rot.x>0 && rot.y<0)
				{
					rotIndex = 3;
					t[0] = 0;
					t[1] = 2;
					t[2] = 1;
					t[3] = 3;
					
					t2[0] = 3;
					t2[1] = 1;
					t2[2] = 2;
					t2[3] = 0;
				}
				// The UV corners span only the filled part of the texture; for 640x480 the far
				// corner is (0.625, 0.46875).
				if (currentFlip == 0)
				{
					uvs[t[0]] = new Vector2(0, 0);
					uvs[t[1]] = new Vector2(zapparWidth / textureWidth, 0);
					uvs[t[2]] = new Vector2(zapparWidth / textureWidth, zapparHeight / textureHeight);
					uvs[t[3]] = new Vector2(0, zapparHeight / textureHeight);
					
				}
				else
				{
					uvs[t2[0]] = new Vector2(0, 0);
					uvs[t2[1]] = new Vector2(zapparWidth / textureWidth, 0);
					uvs[t2[2]] = new Vector2(zapparWidth / textureWidth, zapparHeight / textureHeight);
					uvs[t2[3]] = new Vector2(0, zapparHeight / textureHeight);
				}
				mesh.uv = uvs;
				
			}
		}
		/// <summary>
		/// Maps a tracked point, centred on the origin in preview pixels, to trackingCamera pixel
		/// coordinates. It scales by camera size over preview size, flips signs for the
		/// orientation, recentres on the enlarged video and then removes the overflow lift. Example
		/// in landscape left: camera 1920x1080, preview 640x480, aspectScaleHeight 1.333. That
		/// gives video height 1440 and scale (3, 3), so (10, 20) becomes x = 30 + 960 = 990 and y =
		/// -60 + 720 - 180 = 480.
		/// </summary>
		private Vector3 zapparNormalize(Vector3 targetPoint, Camera trackCam, float previewWidth, float previewHeight)
		{
			Vector3 scaled;

			Vector3 newPoint = new Vector3();
			newPoint.z = targetPoint.z;

			float newVideoHeight = trackCam.pixelHeight * aspectScaleHeight;
			float newVideoWidth = trackCam.pixelWidth * aspectScaleWidth;
			
			// Half of the video's overflow beyond the view; the video is centred, so this much is
			// cut off each edge. With aspectScaleWidth at 1, xLift is 0.
			float yLift = ( newVideoHeight- trackCam.pixelHeight)/2;
			float xLift = ( newVideoWidth- trackingCamera.pixelWidth)/2;

			
			if (deviceCamera == 0) //rear camera
			{
				switch (currentOrientation)
				{
				case(1):
					//landscape left
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = -targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				case(3):
					//landscape right
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = -targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				case(0):
					//portrait
					scaled = new Vector4(newVideoHeight/previewWidth,newVideoWidth/previewHeight, 1);
					newPoint.y = -targetPoint.x *scaled.y + newVideoHeight/2;
					newPoint.x = -targetPoint.y *scaled.x +newVideoWidth/2;
					break;
				case(2):
					//portrait upside down
					scaled = new Vector4(newVideoHeight/previewWidth,newVideoWidth/previewHeight, 1);
					newPoint.y = targetPoint.x *scaled.y + newVideoHeight/2;
					newPoint.x = targetPoint.y *scaled.x +newVideoWidth/2;
					break;
				default:
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = -targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				}
			}
			else
			{
				// Cameras other than the rear one take their orientation from rotIndex, derived
				// from the camera transform, and use different sign patterns.
				switch (rotIndex)
				{
				case(1):
					//landscape left
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = -targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = -targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				case(3):
					//landscape right
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				case(0):
					//portrait
					scaled = new Vector4(newVideoHeight/previewWidth,newVideoWidth/previewHeight, 1);
					newPoint.y = -targetPoint.x *scaled.y + newVideoHeight/2;
					newPoint.x = targetPoint.y *scaled.x +newVideoWidth/2;
					break;
				case(2):
					//portrait upside down
					scaled = new Vector4(newVideoHeight/previewWidth,newVideoWidth/previewHeight, 1);
					newPoint.y = targetPoint.x *scaled.y + newVideoHeight/2;
					newPoint.x = -targetPoint.y *scaled.x +newVideoWidth/2;
					break;
				default:
					scaled = new Vector4(newVideoWidth/previewWidth,newVideoHeight/previewHeight, 1);
					newPoint.x = targetPoint.x *scaled.x + newVideoWidth/2;
					newPoint.y = -targetPoint.y *scaled.y + newVideoHeight/2;
					break;
				}
			}
			// Builds a diagnostic line only when a debugText is assigned; it does not affect the
			// returned point.
			if (debugText != null)
			{
				string o = string.Empty;
				switch (currentOrientation)
				{
				case(1):
					//landscape left
					o = "LandscapeLeft";
					break;
				case(3):
					//landscape right
					o = "LandscapeRight";
					break;
				case(0):
					//portrait
					o = "Portrait";
					break;
				case(2):
					//portrait upside down
					o = "PortraitUpsideDown";
					break;
				default:
					o = "Unknown";
					break;
				}
				debugText.text = "sX = "+scaled.x+",sY = "+scaled.y+", o = "+o+", f = "+currentFlip+"\n "+tMap[0].ToString("0")+", "+tMap[1].ToString("0")+", "+tMap[2].ToString("0")+", "+tMap[3].ToString("0")+"\n "+rot+", rI = "+rotIndex+", cO ="+currentOrientation+", dC = "+deviceCamera;
			}
			newPoint.y -= yLift;
			newPoint.x -= xLift;

			return newPoint;
		}
		/// <summary>
		/// Parses messages by field count. Ten fields are a tracking result, five are a camera
		/// transform plus flip, and two are a status; any other count is ignored.
		/// </summary>
		private void zapparCallback(string message)
		{
			string[] strings = message.Split('~');
			if (strings.Length == 10)
			{		
				int zapCode;
				long zapValue;
				float[] p =  new float[6];

				// Fields: code, value, six entries of a 2x3 matrix, then preview width and height,
				// which are parsed straight into the previewWidth and previewHeight fields.
				if (int.TryParse(strings[0],out zapCode) && long.TryParse(strings[1],out zapValue) && float.TryParse(strings[2],out p[0]) && float.TryParse(strings[3],out p[1]) && float.TryParse(strings[4],out p[2]) && float.TryParse(strings[5],out p[3]) && float.TryParse(strings[6],out p[4]) && float.TryParse(strings[7],out p[5]) && int.TryParse(strings[8],out previewWidth) && int.TryParse(strings[9],out previewHeight) )
				{
					// Runs before any point is mapped, so the UVs and aspectScaleHeight match the
					// preview size just received.
					updateView(previewWidth,previewHeight);
					// MultiplyVector uses only the upper 3x3. Because every target has z = 1, the
					// third column (p[2], p[5]) acts as a translation and z stays 1.
					Matrix4x4 jj = Matrix4x4.identity;
					jj[0,0] = p[0];
					jj[0,1] = p[1];
					jj[0,2] = p[2];
					jj[1,0] = p[3];
					jj[1,1] = p[4];
					jj[1,2] = p[5];
					Vector3 center = zapparNormalize( jj.MultiplyVector(targetCenter), trackingCamera, previewWidth, previewHeight);
					Vector3 top = zapparNormalize( jj.MultiplyVector(targetTop), trackingCamera, previewWidth, previewHeight);
					Vector3 bottom = zapparNormalize( jj.MultiplyVector(targetBottom), trackingCamera, previewWidth, previewHeight);
					Vector3 left = zapparNormalize( jj.MultiplyVector(targetLeft), trackingCamera, previewWidth, previewHeight);
					Vector3 right = zapparNormalize( jj.MultiplyVector(targetRight), trackingCamera, previewWidth, previewHeight);
					Vector3 bottomLeft = zapparNormalize( jj.MultiplyVector(targetBottomLeft), trackingCamera, previewWidth, previewHeight);
					Vector3 topLeft = zapparNormalize( jj.MultiplyVector(targetTopLeft), trackingCamera, previewWidth, previewHeight);
					Vector3 topRight = zapparNormalize( jj.MultiplyVector(targetTopRight), trackingCamera, previewWidth, previewHeight);
					Vector3 bottomRight = zapparNormalize( jj.MultiplyVector(targetBottomRight), trackingCamera, previewWidth, previewHeight);

					linePoints[0] = new Vector2(bottomLeft.x,bottomLeft.y);
					linePoints[1] = new Vector2(bottomRight.x,bottomRight.y);
					linePoints[2] = new Vector2(bottomRight.x,bottomRight.y);
					linePoints[3] = new Vector2(topRight.x,topRight.y);
					linePoints[4] = new Vector2(topRight.x,topRight.y);
					linePoints[5] = new Vector2(topLeft.x,topLeft.y);
					linePoints[6] = new Vector2(topLeft.x,topLeft.y);
					linePoints[7] = new Vector2(bottomLeft.x,bottomLeft.y);
					// Vector3.Angle only returns 0 to 180. When top lies below the centre, the
					// reference is flipped to the left side and 180 is added, giving 180 to 360.
					// Example: top straight above the centre gives 90.
					Vector3 referencePoint = center + new Vector3(300, 0, 0);
					float zapparRotation = Vector3.Angle(center - top, center - referencePoint);
					if (top.y<center.y)
					{
						referencePoint = center + new Vector3(-300,0,0);
						zapparRotation = (Vector3.Angle(center-top,center-referencePoint)+180);
					}

					linePoints[8] = new Vector2(center.x,center.y);
					linePoints[9] = new Vector2(top.x,top.y);

					rotPoints[0] = new Vector2(center.x,center.y);
					rotPoints[1] = new Vector2(referencePoint.x,referencePoint.y);
					if (zapparDelegate!=null)
						{
						ZapparInfo myInfo = new ZapparInfo();
						myInfo.codeValue = zapValue;
						myInfo.center = center;
						myInfo.bottomLeft = bottomLeft;
						myInfo.bottomRight = bottomRight;
						myInfo.topRight = topRight;
						myInfo.topLeft = topLeft;
						// Target width and height as fractions of the camera's pixel size.
						myInfo.scale = new Vector2(Vector3.Distance(right,left)/trackingCamera.pixelWidth, Vector3.Distance(top,bottom)/trackingCamera.pixelHeight);
						myInfo.rotation = zapparRotation;
						zapparDelegate(myInfo);
					}

				}
			} else if (strings.Length == 5)
			{
				// The transform and flip are only stored here; the next updateView picks them up.
				float[] q =  new float[4];
				int flip;
				if (float.TryParse(strings[0],out q[0]) && float.TryParse(strings[1],out q[1]) && float.TryParse(strings[2],out q[2]) && float.TryParse(strings[3],out q[3]) && int.TryParse(strings[4],out flip))
				{
					currentFlip = flip;
					for (int ii=0; ii<4; ii++)
					{
						currentCamTransform[ii] = q[ii];
					}
				}
			}
			else if (strings.Length == 2)
			{
				int checkInt;
				int camStatus;
				if (int.TryParse(strings[0],out checkInt) && int.TryParse(strings[1],out camStatus))
				{
					// Only type 0, the camera status, is acted on.
					switch (checkInt)
					{
					case 0: //camera status 
						Debug.Log("Camera Status = "+camStatus);
						if (zapparCameraStatusDelegate!=null)
							zapparCameraStatusDelegate(camStatus);
						break;
					}
				}
			}


		}
		
		// Use this for initialization
		void Awake()
		{
			// Marks which camera facings exist, creates the RGB565 texture, and assigns it to the
			// renderer or else a GUITexture.
			camerasAvailable = new bool[2];
			for (int ii = 0; ii < WebCamTexture.devices.Length; ii++) {
				WebCamDevice device = WebCamTexture.devices [ii];
				if (device.isFrontFacing) {
					Debug.Log ("Front facing camera exists!...");
					camerasAvailable[1] = true;
				} else {
					Debug.Log ("Rear facing camera exists!...");
					camerasAvailable[0] = true;
				}
			}
			// Depth of this object past the near-plane point in front of the camera; fillScreen
			// adds the near plane back on.
			initialDepth = Vector3.Distance(this.transform.position,trackingCamera.transform.forward*trackingCamera.nearClipPlane+trackingCamera.transform.position);
			mesh = this.GetComponent<MeshFilter>().mesh;
			fillScreen();
			m_Texture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB565, false);
			m_Texture.Apply();
			if (renderer)
			{
				Debug.Log( "*************** Assigning texture to the renderer..." );
				renderer.material.mainTexture = m_Texture;
			}
			else if (GetComponent(typeof(GUITexture)))
			{
				Debug.Log( "*************** Assigning texture to the GUI..." );
				GUITexture tex = base.gameObject.GetComponent<GUITexture>();
				tex.texture = m_Texture;
			}
			else
			{
				Debug.Log( "*************** Game object has no renderer or gui texture to assign the generated texture to!" );
			}
			// zapparWidth starts at 0, so this call always builds UVs for the default 640x480
			// preview.
			updateView(previewWidth,previewHeight);
		}
		/// <summary>
		/// Face-up, face-down and unknown readings count as landscape left (1). Screen orientations
		/// not listed leave the current value as it is.
		/// </summary>
		private void checkOrientation ()
		{


			switch (Screen.orientation)
			{
			case ScreenOrientation.AutoRotation:
			{
				switch (Input.deviceOrientation)
				{

				case DeviceOrientation.FaceDown:
					UpdateOrientation(1);
					break;
				case DeviceOrientation.FaceUp:
					UpdateOrientation(1);
					break;
				case DeviceOrientation.LandscapeLeft:
					UpdateOrientation(1);
					break;
				case DeviceOrientation.LandscapeRight:
					UpdateOrientation(3);
					break;
				case DeviceOrientation.Portrait:
					UpdateOrientation(0);
					break;
				case DeviceOrientation.PortraitUpsideDown:
					UpdateOrientation(2);
					break;
				case DeviceOrientation.Unknown:
					UpdateOrientation(1);
					break;
				}
				break;
			}
			case ScreenOrientation.LandscapeLeft:

				UpdateOrientation(1);
				break;
			case ScreenOrientation.LandscapeRight:

				UpdateOrientation(3);
				break;
			case ScreenOrientation.Portrait:

				UpdateOrientation(0);
				break;
			case ScreenOrientation.PortraitUpsideDown:

				UpdateOrientation(2);
				break;
			case ScreenOrientation.Unknown:
				UpdateOrientation(1);
				break;
			}


		}

		/// <summary>
		/// Places the quad at near plane plus initialDepth and fits its width to the view. Its
		/// height follows the preview aspect, so video taller than the view overflows. Example: fov
		/// 60 and distance 1 give frustum height 1.1547, and at 16:9 the width is 2.0528. A 640x480
		/// preview then needs height 1.5396, so aspectScaleHeight is 1.333.
		/// </summary>
		private void fillScreen()
		{
			Debug.Log ("fillScreen s"+Screen.width+" "+Screen.height+" "+(float)Screen.width/Screen.height);
			Debug.Log ("fillScreen t"+trackingCamera.pixelWidth+" "+trackingCamera.pixelHeight+" "+(float)trackingCamera.aspect);
			Debug.Log ("fillScreen p"+previewWidth+" "+previewHeight+" "+previewWidth/previewHeight);
			float distance = trackingCamera.nearClipPlane + initialDepth;
			this.transform.position = trackingCamera.transform.position + trackingCamera.transform.forward * distance;
			// Faces along the camera's forward, pointing away from the camera.
			this.transform.rotation = Quaternion.LookRotation(this.transform.position - trackingCamera.transform.position);
			
			float frustumHeight = Mathf.Tan(trackingCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * distance * 2f;
			float frustumWidth = frustumHeight * trackingCamera.aspect;
			float frustumDHeight = frustumWidth * ((float)previewHeight/(float)previewWidth);
			aspectScaleHeight = (frustumDHeight)/frustumHeight;
			this.transform.localScale = new Vector3(frustumWidth, frustumDHeight, 1f);
		}
		private int previewWidth = 640;
		private int previewHeight = 480;
		/// <summary>
		/// Public; setting it forces updateView to rebuild on the next Update.
		/// </summary>
		public bool needsUpdate = false;
		private float lastWidth = 0;
		private float lastHeight = 0;

		// Update is called once per frame
		void Update()
		{
			// Nothing runs per frame until IsZapparAvailable has returned true.
			if (!isAvailable)
				return;
			if (needsUpdate == true)
			{
				updateView(previewWidth,previewHeight);
			}
			if (trackingCamera.pixelWidth!=lastWidth)
			{
				lastWidth = trackingCamera.pixelWidth;
				Debug.Log("trackingCamera.pixelWidth = "+lastWidth);
			}
			if (trackingCamera.pixelHeight!=lastHeight)
			{
				lastHeight = trackingCamera.pixelHeight;
				Debug.Log ("trackingCamera.pixelHeight = "+lastHeight);
			}
			// Orientation is pushed before the texture is refreshed each frame.
			checkOrientation();
			UpdateUnityTexture(m_Texture.GetNativeTexturePtr());
		}
	}
}
